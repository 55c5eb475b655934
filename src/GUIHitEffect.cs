/*
 * Shows one broken-glass hit mark: HitTurret restarts the timer and randomises anchor position,
 * rotation, scale and sound pitch, and Update drives alpha from ShowCurve, deactivating the object
 * once alpha reaches 0.01.
 */
using UnityEngine;

public class GUIHitEffect : MonoBehaviour
{
	public AnimationCurve ShowCurve;

	public float SpeedMltplyr;

	private UITexture texBrokenGlass;

	private float BeginTime;

	private AudioSource AudMain;

	private void Awake()
	{
		texBrokenGlass = GetComponent<UITexture>();
		AudMain = GetComponent<AudioSource>();
	}

	public void HitTurret()
	{
		BeginTime = Time.time;
		texBrokenGlass.leftAnchor.relative = (texBrokenGlass.rightAnchor.relative = UnityEngine.Random.Range(0.2f, 0.8f));
		texBrokenGlass.topAnchor.relative = (texBrokenGlass.bottomAnchor.relative = UnityEngine.Random.Range(0.2f, 0.8f));
		texBrokenGlass.transform.localEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(-90f, 90f));
		texBrokenGlass.transform.localScale = Vector3.one * UnityEngine.Random.Range(0.75f, 1.2f);
		AudMain.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
	}

	private void Update()
	{
		// SpeedMltplyr compresses the curve's time axis: 2 plays it twice as fast.
		float alpha = ShowCurve.Evaluate((Time.time - BeginTime) * SpeedMltplyr);
		texBrokenGlass.alpha = alpha;
		if (alpha <= 0.01f)
		{
			gameObject.SetActive(false);
		}
	}
}
