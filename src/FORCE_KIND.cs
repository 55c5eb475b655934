/// <summary>
/// Air is 0, so an unset FORCE_KIND field reads Air, and Ground is 1.
/// </summary>
public enum FORCE_KIND
{
    Air, Ground
}
