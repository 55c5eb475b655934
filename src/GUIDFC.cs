/*
 * Draws a lock-progress indicator from ShowPercent, which another component sets each frame. Below
 * 0.99 it is green, lights a share of its progress sprites and grows in. At 0.99 or more it turns
 * red, swells toward 1.3 scale and spins.
 */
using System;
using UnityEngine;

public class GUIDFC : MonoBehaviour
{
	internal float ShowPercent;

	public UISprite[] icnPrgrs;

	public UISprite[] icnBack;

	public Color colGreen;

	public Color colRed;

	public UIWidget wdgMe;

	public AnimationCurve BlicnkCurve;

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		if (ShowPercent < 0.99f)
		{
			foreach (UISprite icn in icnBack)
			{
				icn.color = colGreen;
			}
			foreach (UISprite icn in icnPrgrs)
			{
				icn.color = colGreen;
			}
			for (int j = 0; j < icnPrgrs.Length; j++)
			{
				// Ceiling makes each sprite fully on or off before blinking: with 4 sprites and
				// ShowPercent 0.6, 2.4 minus j gives 1, 1, 1, 0.
				icnPrgrs[j].alpha = (float)Math.Ceiling(Mathf.Clamp01(icnPrgrs.Length * ShowPercent - j)) * BlicnkCurve.Evaluate(Time.time);
			}
			// Full size is reached at ShowPercent 0.1.
			transform.localScale = new Vector3(1f, 1f, 1f) * Mathf.Min(1f, 10f * ShowPercent);
			transform.localEulerAngles = new Vector3(0f, 0f, 0f);
		}
		else
		{
			foreach (UISprite icn in icnBack)
			{
				icn.color = colRed;
			}
			foreach (UISprite icn in icnPrgrs)
			{
				icn.color = colRed;
			}
            transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(1f, 1f, 1f) * 1.3f, 5f * deltaTime);
			Player.Me.PlayerCamera.WorldToScreenPoint(Player.Me.MyWeapons.Turret.transform.position + Player.Me.MyWeapons.Turret.transform.forward * 100f);
			transform.Rotate(0f, 0f, 90f * deltaTime, Space.World);
		}
	}
}
