/*
 * Tracks a smoothed frame rate each frame and shows it rounded in an optional label, and to one
 * decimal in a screen-sized GUI label drawn with the given style.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour 
{
    float fps = 60;
    public GUIStyle style;

    public UILabel lblFPS;
	
    void Start () 
	{
	   
	}
	
	void Update ()
    {
        // Moves fps toward the instant rate by 5·dt of the gap: at dt 0.02 (50 fps) from 60 it
        // moves a tenth of the way, to 59.
        fps += (5.0f * Time.unscaledDeltaTime) * ((1.0f / Time.unscaledDeltaTime) - fps);
        
        if (lblFPS != null)
        {
            lblFPS.text = "FPS : " + Mathf.RoundToInt(fps).ToString();
        }

	}


    void OnGUI()
    {
        GUI.Label(new Rect(0, 0, Screen.width, Screen.height), string.Format("{0:F1}", fps), style);
    }
}
