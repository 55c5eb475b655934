// Cast to int as Pilot.Team; the offline player is on team 0.
public enum TEAM
{
    Ally = 0,
    Enemy = 1
}
