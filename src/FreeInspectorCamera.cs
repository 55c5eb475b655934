/*
 * Spectator camera that follows one AI aircraft at the offset pos, measured along that aircraft's
 * own axes. It shows the aircraft's pilot name in the waiting-for-spawn widget, tinted by whether
 * the pilot is on the player's team. While it has no target, it adopts the first non-null entry in
 * MissionManager.Me.AIAirForces.
 */
using UnityEngine;

public class FreeInspectorCamera : MonoBehaviour {
	public Vector3 pos;
	public Color colAlly,colEnemy;
	private AIAirForce MyAirForce;
	public void SetAirForce(AIAirForce airForce){
		MyAirForce=airForce;
		WidgetWaiting4Spawn.Me.lblAirForce.text=MyAirForce.MyPilot.Name;
		if(MyAirForce.MyPilot.Team==Player.Me.MyPilot.Team)
			WidgetWaiting4Spawn.Me.lblAirForce.color=colAlly;
		else
			WidgetWaiting4Spawn.Me.lblAirForce.color=colEnemy;
	}
	
	private void LateUpdate () {
		if(MyAirForce!=null){
			transform.position=MyAirForce.transform.position
							    +MyAirForce.transform.up*pos.y
							    +MyAirForce.transform.forward*pos.z
							    +MyAirForce.transform.right*pos.x;
			transform.LookAt(MyAirForce.transform.position+MyAirForce.transform.up*pos.y*0.8f,Vector3.up);
		}else{
			foreach(AIAirForce af in MissionManager.Me.AIAirForces){
				if(af!=null){
					SetAirForce(af);
					return;
				}
			}
		}
	}
}
