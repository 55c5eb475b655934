/// <summary>
/// None is 0, so an unset GameMODE reads None, and Menu through StrikeEnding follow as 1 to 5.
/// </summary>
public enum GameMODE
{
    None, Menu, Hangar, StrikeBegining, Strike, StrikeEnding
}
