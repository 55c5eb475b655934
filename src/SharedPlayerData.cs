/*
 * Holds the public profile of one player, with id, name, league, fighter and three missile slots,
 * and converts it to and from JSON text in which double quotes are swapped for single quotes.
 */
using System;
using UnityEngine;

[Serializable]
public class SharedPlayerData
{
    public string id;
    public string name;
    public int team;
    public int league;
    public int fighter;
    public int slot1;
    public int slot2;
    public int slot3;

    public SharedPlayerData(string id, string name, int league, int fighter, int slot1, int slot2, int slot3)
    {
        this.id = id;
        this.name = name;
        this.league = league;
        this.fighter = fighter;
        this.slot1 = slot1;
        this.slot2 = slot2;
        this.slot3 = slot3;
    }

    /// <summary>
    /// With false every field keeps its default; with true the league is derived from the client's
    /// score through CommonDB.TrophyToLeague.
    /// </summary>
    public SharedPlayerData(bool fromCurrentClient)
    {
        if (fromCurrentClient)
        {
            GameClient client = GameManager.Client;
            this.id = GameClient.MainId;
            this.name = client.name;
            this.league = CommonDB.TrophyToLeague(client.score);
            this.fighter = client.fighter_id;

            this.slot1 = client.missile_slot_1;
            this.slot2 = client.missile_slot_2;
            this.slot3 = client.missile_slot_3;
        }
    }

    public SharedPlayerData(string strSerial)
    {
        Deserialize(strSerial);
    }

    public void Deserialize(string strSerial)
    {
        // Single quotes and backslashes both become double quotes before parsing, which undoes
        // Serialize; FromJsonOverwrite leaves any field absent from the text unchanged.
        JsonUtility.FromJsonOverwrite(strSerial.Replace("'", "\"").Replace(@"\", "\""), this);
    }

    public string Serialize()
    {
        return JsonUtility.ToJson(this).Replace("\"", @"'");
    }
}
