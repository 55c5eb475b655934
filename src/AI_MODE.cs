/// <summary>
/// Its only member, None, is 0 and so the default of any field of this type.
/// </summary>
public enum AI_MODE
{
    None
}
