// Values are the operation UIDs (MissionManager.OperationUID).
public enum OPERATION_TYPE
{
    Career = 0,
    Endless = 1,
    Online = 2,
    HighMountain = 3,
    IronMountain = 4
}
