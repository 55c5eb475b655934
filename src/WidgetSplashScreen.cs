/*
 * Shows the loading splash with a random tip and a progress bar, then fades out a black overlay
 * once a set time has passed after Start. Update also ties the panel's alpha to the inherited
 * ShowPercent.
 */
using UnityEngine;

public class WidgetSplashScreen : MenuWidget
{
    public UIProgressBar progress;
    public UILabel lblTipOfTheDay;
    public UISprite BlackBack;
    public UITexture Logo;

    public float FadeStart;
    public float FadeSpeed;
    /// <summary>
    /// The value of 1000 only delays the fade check until Start replaces it with the real start
    /// time.
    /// </summary>
    private float StartTime = 1000;

    private UIPanel MyPanel;
    // Use this for initialization
    void Start()
    {
        gameObject.SetActive(true);
        MyPanel = GetComponent<UIPanel>();
        lblTipOfTheDay.text = CommonDB.TipOfTheDays[UnityEngine.Random.Range(0, CommonDB.TipOfTheDays.Length)];

        StartTime = Time.time;
    }

    public void SetPercent(float percent)
    {
        // The percent is clamped to between 0.01 and 100 before it is given to the bar.
        progress.value = Mathf.Min(Mathf.Max(0.01f, percent), 100);
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
        MyPanel.alpha = ShowPercent;

        if (Time.time > FadeStart + StartTime)
        {
            // The overlay loses FadeSpeed alpha per second and stops at 0, so with FadeSpeed 0.5
            // it goes from fully opaque to clear in 2 seconds after FadeStart.
            BlackBack.alpha = Mathf.Max(BlackBack.alpha - FadeSpeed * Time.deltaTime, 0);
        }
    }
}
