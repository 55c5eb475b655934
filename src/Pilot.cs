using UnityEngine;

// Player is the local player: the same value as None.
public enum PILOT { None = 0, Player = None, Human, AI }

public class Pilot
{
	public string id;
	public string Name;
	public int Team;
	public PILOT PilotMode;
	public AI_MODE AIMode;
	public bool IsReady;

	/// <summary>
	/// A new pilot always starts not ready. The AI mode defaults to None.
	/// </summary>
	public Pilot(string myName, string _id, int myTeam, PILOT myMode, AI_MODE myAI = AI_MODE.None)
	{
		id = _id;
		Name = myName;
		Team = myTeam;
		PilotMode = myMode;
		AIMode = myAI;
		IsReady = false;
	}
}
