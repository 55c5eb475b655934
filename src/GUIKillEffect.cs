using UnityEngine;

public class GUIKillEffect : MonoBehaviour
{
	public class KillEffect
	{
		public SafeInt Money = new SafeInt(0);

		public KillEffect(int money)
		{
			Money = money;
		}
	}

	public UISprite icnGlow;

	public UILabel lblScore;

	public AnimationCurve MoveCurve;

	public AnimationCurve GlowCurve;

	public AnimationCurve AlphaCurve;

	public AnimationCurve ScaleCurve;

	public float Duration;

	public float AmountMltplyr;

	public bool IsActive;

	private float StartTime;

	private Vector3 InitLocal;

	private void Start()
	{
		InitLocal = transform.localPosition;
	}

	public void Show(int score)
	{
		lblScore.text = $"+{score:N0}";
		StartTime = Time.unscaledTime;
		gameObject.SetActive(true);
		IsActive = true;
	}

	private void Update()
	{
		// Unscaled time keeps the effect running while the game is paused or slowed. A Duration of
		// zero would make progress infinite or NaN.
		float progress = (Time.unscaledTime - StartTime) / Duration;
		// Evaluation still runs this frame after deactivation, with progress above 1.
		if (progress > 1f)
		{
			gameObject.SetActive(false);
			IsActive = false;
		}
		icnGlow.alpha = GlowCurve.Evaluate(progress) * AmountMltplyr;
		lblScore.alpha = AlphaCurve.Evaluate(progress) * AmountMltplyr;
		lblScore.transform.localScale = new Vector3(1f, 1f, 1f) * ScaleCurve.Evaluate(progress) * AmountMltplyr;
		// A one-in-three chance per frame jitters the effect by the curve amount. The Lerp below
		// then pulls it back toward its start point.
		if (UnityEngine.Random.Range(0, 3) == 2)
		{
			transform.localPosition = InitLocal + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0f) * MoveCurve.Evaluate(progress);
		}
		transform.localPosition = Vector3.Lerp(transform.localPosition, InitLocal, 10f * Time.deltaTime);
	}
}
