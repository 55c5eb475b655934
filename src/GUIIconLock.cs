/*
 * Setting Percent scales the sprite by curvScale, with adjScale.x stretching the input and
 * adjScale.y multiplying the output, and fades it in fully by Percent 0.2.
 */
using UnityEngine;

public class GUIIconLock : MonoBehaviour
{
	public AnimationCurve curvScale;

	public Vector2 adjScale;

	public AnimationCurve curvRotate;

	internal UISprite sprMain;

	public float Percent
	{
		set
		{
			if (sprMain == null)
			{
				sprMain = GetComponent<UISprite>();
			}
			float scale = adjScale.y * curvScale.Evaluate(value * adjScale.x);
			float alpha = Mathf.Clamp01(value * 5f);
            sprMain.transform.localScale = Vector3.one * scale;
			sprMain.alpha = alpha;
		}
	}

	private void Awake()
	{
		Percent = 0f;
	}
}
