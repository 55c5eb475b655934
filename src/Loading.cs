/*
 * Boot screen that fixes device settings, fades in its panel, plays a sound once and starts one
 * asynchronous load of the GUI scene, each after its own delay measured from startup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour
{
    void Start() {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 60;
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        TryLoadGame = false;
        LoadingRing.alpha = 0;
        MainPanel.alpha = 0;
        LoadingRing.gameObject.SetActive(false);
        // Graphics defaults to 2. Setting 0 caps screen height at 480 and settings 1 or 2 cap it
        // at 720, with width scaled to keep the aspect ratio, so 2340x1080 at setting 2 becomes
        // 1560x720.
        if (!PlayerPrefs.HasKey("Graphics"))
            PlayerPrefs.SetInt("Graphics", 2);
        int rH = Screen.height;
        if (PlayerPrefs.GetInt("Graphics") == 0)
            rH = Mathf.Min(480, rH);
        else if (PlayerPrefs.GetInt("Graphics") == 1 || PlayerPrefs.GetInt("Graphics") == 2)
            rH = Mathf.Min(720, rH);
        Screen.SetResolution((int)((float)Screen.width / Screen.height * rH), rH, true);
    }

    AsyncOperation op;
    public UIPanel MainPanel;
    public UISprite LoadingRing;
    public float FadeSpeed;
    public float FadeStart;
    public float AudioDelay;
    public float LoadDelay;
    public AudioSource aduioSrc;
    bool AudioPlayed;

    bool TryLoadGame;

    void Update() {
        if (Time.time > FadeStart)
            MainPanel.alpha = Mathf.Min(MainPanel.alpha + FadeSpeed * Time.deltaTime, 1);
        if (Time.time > AudioDelay && !AudioPlayed) {
            aduioSrc.Play();
            AudioPlayed = true;
        }

        if (op != null)
            LoadingRing.alpha = Mathf.Min(LoadingRing.alpha + FadeSpeed * Time.deltaTime, 1);

        // Checking op keeps the scene load from starting twice; once op exists, the loading ring
        // fades in each frame.
        if (Time.time > LoadDelay && op == null) {
            LoadingRing.gameObject.SetActive(true);
            op = SceneManager.LoadSceneAsync("GUI");
        }
    }

}
