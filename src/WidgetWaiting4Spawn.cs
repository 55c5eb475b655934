/*
 * Respawn countdown screen. SetData shows only the paid button, prices it from this player's spawn
 * delay and starts the timer. Update counts down, shrinks the slider and pops the seconds label,
 * and at zero swaps in the free button. Either button spawns the player and returns to the strike
 * section.
 */
using UnityEngine;

public class WidgetWaiting4Spawn : MenuWidget
{
    public static WidgetWaiting4Spawn Me;

    UIWidget MainContainer;

    public UIButton btnRespawnFree, btnRespawnPaid;

    public UILabel lblRespawnPrice, lblRespawnTimer;
    public UILabel lblAirForce;
    public UISprite sprSlider;

    SafeFloat Timer = 0;
    int IntTimer;
    int RespawnCost;

    void Start()
    {
        MainContainer = transform.Find("Main Container").gameObject.GetComponent<UIWidget>();
        Me = this;
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        btnRespawnFree.gameObject.SetActive(false);
        btnRespawnPaid.gameObject.SetActive(true);

        // The price scales RespawnCost by PlayerSpawnDelay relative to RespawnDelay, then rounds
        // it; when the two delays are equal, the full RespawnCost is charged.
        RespawnCost = Mathf.RoundToInt(MissionManager.PlayerSpawnDelay / CommonDB.RespawnDelay * (int)CommonDB.RespawnCost);

        lblRespawnPrice.text = string.Format("{0:N0}", RespawnCost);

        Timer = MissionManager.PlayerSpawnDelay;

        Player.CamView = Player.CameraView.FreeInspector;
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();
    }

    public void btnSpawnedFree_Clicked()
    {
        MissionManager.Me.SpawnPlayer(Player.Me.MyOnlinePlayer, true);

        GUIManager.GoToSection(SECTION.Strike, "");
    }

    public void btnSpawnedPaid_Clicked()
    {
        if (GameManager.Client.gold < RespawnCost)
        {
            GUIManager.ShowToast(GameDic.tr(Dic.not_enough_gold), 1);
            return;
        }
        // The gold is deducted locally here, before the spawn.
        GameManager.Client.gold -= RespawnCost;

        MissionManager.Me.SpawnPlayer(Player.Me.MyOnlinePlayer, true);

        GUIManager.GoToSection(SECTION.Strike, "");
    }

    void Update()
    {
        base.Update();

        Timer -= Time.deltaTime;

        // The slider shrinks from 2000 wide at the start to 400 at zero; with a 10 s delay and 5 s
        // left it is 400 + 800 = 1200.
        sprSlider.width = 400 + Mathf.RoundToInt(((float)Timer / MissionManager.PlayerSpawnDelay) * 1600);

        MainContainer.alpha = ShowPercent;

        lblRespawnTimer.transform.localScale = Vector3.Lerp(lblRespawnTimer.transform.localScale, Vector3.one, 2 * Time.deltaTime);

        int lastIntTimer = IntTimer;

        IntTimer = Mathf.CeilToInt(Timer);

        // Runs only when the rounded-up second changes: Timer 2.3 shows 3 until it reaches 2.0. At
        // that moment the label pops to five times its size, and the lerp above shrinks it back.
        if (lastIntTimer != IntTimer)
        {
            lblRespawnTimer.transform.localScale = Vector3.one * 5;

            if (IntTimer > 0) lblRespawnTimer.text = string.Format("{0:N0}", IntTimer);
            else lblRespawnTimer.text = "";

            if (IntTimer <= 0)
            {
                btnRespawnPaid.gameObject.SetActive(false);
                btnRespawnFree.gameObject.SetActive(true);
            }
        }

        if (UpdateOnSecond) UpdateGUIInfo();
    }
}
