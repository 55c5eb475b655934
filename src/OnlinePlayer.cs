/*
 * Serializable per-player record pairing shared data with pos, kill and death counters starting at
 * zero.
 */
using System;
[Serializable]
public class OnlinePlayer
{
    public OnlinePlayer(SharedPlayerData sharedData)
    {
        this.sharedData = sharedData;
        pos = 0;
        Kills = 0;
        Deaths = 0;
    }

    public SharedPlayerData sharedData;
    public int pos;
    public int Kills;
    public int Deaths;
}
