/*
 * Draws a top-down radar. At start it clones one hidden template sprite for each air unit and each
 * ground unit in the mission manager's arrays. Each frame it places those clones and the player
 * marker, picks their icons by team and rotates them. World X/Z positions are scaled onto the span
 * between the two corner transforms, with the world taken as running from -2500 to 2500 on both
 * axes. The map is then turned with the player's heading and shifted so the player marker sits at
 * this object's origin. The clone arrays are indexed in step with the mission's unit arrays, so
 * those arrays must keep the length they had at Start.
 */
using UnityEngine;

public class GUIRadar : MonoBehaviour {

	public Transform map;
	public Transform mapMover;

	public UISprite sprAirBot;
	public UISprite sprGroundBot;
	public UISprite sprPlayer;
	public Transform tranBottomLeft;
	public Transform tranTopRight;

	private float Width;

	public UISprite[] sprAirBotList;
	public UISprite[] sprGroundBotList;

	void Start () 
	{
		// Local radar units per world unit: the local distance between the corners divided by a
		// 5000-unit world width. For example, corners 250 apart give 0.05.
		Width = (tranTopRight.localPosition.x - tranBottomLeft.localPosition.x) / 5000f;

		sprAirBotList = new UISprite[MissionManager.Me.AIAirForces.Length];
		// The template is hidden so only its clones appear. Clones copied from an inactive object
		// are inactive too, so each one stays hidden until Update turns it on.
		sprAirBot.gameObject.SetActive(false);
		for (int i = 0; i < sprAirBotList.Length; i++)
		{
			UISprite indicator = Instantiate(sprAirBot.gameObject, sprAirBot.transform.parent).GetComponent<UISprite>();
			// Scale is reset to 1 after parenting, so the clone does not pick up a different scale
			// from its parent.
			indicator.transform.localScale = new Vector3(1, 1, 1);
			sprAirBotList[i] = indicator;
		}
		
		sprGroundBotList = new UISprite[MissionManager.Me.AIGroundForces.Length];
		sprGroundBot.gameObject.SetActive(false);
		for (int i = 0; i < sprGroundBotList.Length; i++)
		{
			UISprite indicator = Instantiate(sprGroundBot.gameObject, sprGroundBot.transform.parent).GetComponent<UISprite>();
			indicator.transform.localScale = new Vector3(1, 1, 1);
			sprGroundBotList[i] = indicator;
		}
	}

	void Update ()
	{
		Vector3 bottomLeftCorner = tranBottomLeft.localPosition;
		
		for (int i = 0; i < MissionManager.Me.AIAirForces.Length; i++)
		{
			AIAirForce enemy = MissionManager.Me.AIAirForces[i];

			if (enemy != null && !enemy.IsDead)
			{
				// Checking first avoids calling SetActive on every frame for units that are
				// already shown.
				if (!sprAirBotList[i].gameObject.activeInHierarchy) 
				{
					sprAirBotList[i].gameObject.SetActive(true);
				}
				
				if (enemy.MyPilot.Team == Player.Me.MyPilot.Team)
				{
					sprAirBotList[i].spriteName = "icon Bot Support";
				}
				else
				{
					sprAirBotList[i].spriteName = "icon Bot Enemy";
				}
				
				// The offset moves the world corner at (-2500, -2500) to the bottom-left corner.
				// For example, x 0 and z 1250 with Width 0.05 give 125 and 187.5.
				Vector3 newLoc = Width * (enemy.transform.position - new Vector3(-2500, 0, -2500));
				
				// World Z becomes the sprite's local Y. The yaw is negated so the icon turns the
				// same way on screen as the unit does seen from above.
				sprAirBotList[i].transform.localPosition = bottomLeftCorner + new Vector3(newLoc.x, newLoc.z, 0);
				sprAirBotList[i].transform.localEulerAngles = new Vector3(0, 0, -enemy.transform.localEulerAngles.y);
			}
			else
			{
				// A null or dead unit keeps its slot but its sprite is hidden, so indices stay
				// matched.
				if(sprAirBotList[i].gameObject.activeInHierarchy)
				{
					sprAirBotList[i].gameObject.SetActive(false);
				}
			}
		}

		for (int i = 0; i < MissionManager.Me.AIGroundForces.Length; i++)
		{
			AIGroundForce groundForce = MissionManager.Me.AIGroundForces[i];
			
			if (groundForce != null && !groundForce.IsDead)
			{
				if (!sprGroundBotList[i].gameObject.activeInHierarchy) 
				{
					sprGroundBotList[i].gameObject.SetActive(true);
				}
				
				if (groundForce.MyPilot.Team == Player.Me.MyPilot.Team)
				{
					sprGroundBotList[i].spriteName = "icon ground Ally";
				}
				else
				{
					sprGroundBotList[i].spriteName = "icon ground Enemy";
				}
				
				Vector3 newLoc = Width * (groundForce.transform.position - new Vector3(-2500, 0, -2500));
				
				sprGroundBotList[i].transform.localPosition = bottomLeftCorner + new Vector3(newLoc.x, newLoc.z, 0);
				sprGroundBotList[i].transform.localEulerAngles = new Vector3(0, 0, -groundForce.transform.localEulerAngles.y);
			}
			else
			{
				if(sprGroundBotList[i].gameObject.activeInHierarchy)
				{
					sprGroundBotList[i].gameObject.SetActive(false);
				}
			}
		}

		Vector3 newPlayerLoc = Width * (Player.Me.transform.position - new Vector3(-2500, 0, -2500));
		sprPlayer.transform.localPosition = bottomLeftCorner + new Vector3(newPlayerLoc.x, newPlayerLoc.z, 0);
		sprPlayer.transform.localEulerAngles = new Vector3(0, 0, -Player.Me.transform.localEulerAngles.y);
		
		// The map turns by the player's yaw while the markers turn by the negative yaw, which
		// keeps the player's heading fixed on screen.
		map.transform.localEulerAngles = new Vector3(0, 0, Player.Me.transform.localEulerAngles.y);
	 	// InverseTransformPoint gives the player marker's offset from this radar's origin.
	 	// Subtracting it from mapMover each frame pulls the marker back onto that origin.
	 	mapMover.localPosition += -1f * transform.InverseTransformPoint(sprPlayer.transform.position);
	}
}
