/// <summary>
/// Kill is 0 and the default, followed by Death, CommanderStartWave and PlayerStartWave as 1 to 3.
/// </summary>
public enum RADIO_COMMAND
{
    Kill, Death, CommanderStartWave, PlayerStartWave
}
