/*
 * Online operations screen that lights its icons once the realtime connection is up. SetData turns
 * on the effects, initializes every operation button, resets the icons to red with their motion
 * off, shows the matchmaking score and starts connecting. Update then checks the connection each
 * frame.
 */
using UnityEngine;

public class WidgetOperations : MenuWidget
{

    UIWidget CenterContainer;

    public ParticleSystem[] effects;
    public UILabel lblMMScore;
    public GUIOperationButton[] operationButtons;
    public Color colGreen;
    public Color colRed;
    public UISprite[] GreenIcons;
    bool TurnGreen = false;

    // Use this for initialization
    void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();

        foreach (ParticleSystem ps in effects)
        {
            ps.gameObject.SetActive(false);
        }

        // The score label shows in every debug mode other than Release.
        if (GameManager.Me.DebugMode == DebugMODE.Release)
        {
            lblMMScore.gameObject.SetActive(false);
        }
        else
        {
            lblMMScore.gameObject.SetActive(true);
        }
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        foreach (ParticleSystem ps in effects)
        {
            ps.gameObject.SetActive(true);
        }

        foreach (GUIOperationButton btn in operationButtons)
        {
            btn.Initialize();
        }

        foreach (UISprite iconGreen in GreenIcons)
        {
            iconGreen.color = colRed;
            GUIMovRotScal ms = iconGreen.GetComponent<GUIMovRotScal>();
            if (ms != null)
            {
                ms.enabled = false;
            }
        }

        // Cleared here so each SetData gets its own red-to-green switch.
        TurnGreen = false;

        lblMMScore.text = GameManager.Client.mm_score.ToString();

        RealtimeManager.Connect();
    }

    public override void Hide()
    {
        base.Hide();
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();

    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;

        // Runs once the connection is seen. The icons turn green and their motion component, where
        // present, is enabled, and then TurnGreen blocks repeats.
        if (!TurnGreen && RealtimeManager.Connected)
        {
            foreach (UISprite iconGreen in GreenIcons)
            {
                iconGreen.color = colGreen;
                GUIMovRotScal ms = iconGreen.GetComponent<GUIMovRotScal>();
                if(ms != null)
                {
                    ms.enabled = true;
                }
            }
            TurnGreen = true;
        }
    }
}
