// Ordered: a log passes when GameManager.DebugMode >= its level; Release (0) shows none.
public enum DebugMODE
{
    Release = 0,
    DefaultDebug,
    ExtendedDebug,
    LocalDic
}
