/// <summary>
/// Its only member, Girl, is 0 and so the default of any field of this type.
/// </summary>
public enum ASSISTANT
{
    Girl
}
