/*
 * Floating score label: Show sets the text, a random offset within MovePos and 75 to 100% of
 * Scale, and Update fades it over about one second while rising, then deactivates it.
 */
using UnityEngine;

public class GUIHitScore : MonoBehaviour
{
	public UILabel lblMain;

	public float MovePos;

	public float Scale;

	public float UpSpeed;

	public void Show(int score)
	{
		lblMain.text = $"{score}";
		transform.localPosition = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0f) * MovePos;
		transform.localScale = new Vector3(1f, 1f, 1f) * UnityEngine.Random.Range(0.75f, 1f) * Scale;
		lblMain.alpha = 1f;
		gameObject.SetActive(true);
	}

	private void Update()
	{
		lblMain.alpha -= Time.deltaTime;
		transform.localPosition += Vector3.up * UpSpeed * Time.deltaTime;
		if (lblMain.alpha < 0.01f)
		{
			gameObject.SetActive(false);
		}
	}
}
