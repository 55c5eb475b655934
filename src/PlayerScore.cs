using UnityEngine;

public struct PlayerScore : System.IComparable<PlayerScore>
{
    public OnlinePlayer MyPlayer;
    public int Score;
    
    int System.IComparable<PlayerScore>.CompareTo(PlayerScore other)
    {
        // Reversed operands rank highest first: Score 10 against 30 returns 20.
        return other.Score-Score;
    }
}
