/*
 * Shows the end-of-mission results. SetData maps the first data field to an END_REASON and
 * particle colour, starts the finish music, and fills the kill, death, score, prize and ammo
 * labels from what PacketManager.MissionFinished returns; it then starts the wings.
 * WingAnimationFinished starts ScoreAnimations, which reveals the labels one at a time, slides the
 * score panel aside and then shows the buttons. HideAll puts everything back to hidden on Start
 * and on every enable, so a reused widget starts from a clean state.
 */
using UnityEngine;
using System.Collections;

public class WidgetStrikeEnded : MenuWidget
{
    private UIWidget MainContainer;

    public UIButton btnToHangar;
    public UIButton btnPlayAgain;
    public UIButton[] btnLeftRight;

    public GUIStrikeEndWings Wings;
    public Color colVictory, colDefeat;

    public ParticleSystem ParticleBack;

    //Score
    public int ScoreContainerDesPosx;
    public UIWidget ScoreContainer;

    /// <summary>
    /// Score page index, which is only 0 or 1 after the arrow handlers. Update aims the panel at x
    /// = PageNo * ScoreContainerDesPosx, so page 1 is the slid position and page 0 is x = 0.
    /// </summary>
    int PageNo;

    [Header("Mission")]
    public GameObject objMainScoresBack;
    public UISprite sprMainScoresBack;
    public ParticleSystem[] effStartScores;

    public UILabel lblKills;
    public UILabel lblDeaths;
    public UILabel lblScore;
    public UILabel lblPrize;
    public UILabel lblLeaguePrize;

    [Header("Missiles")]
    public UISprite iconMissile1;
    public UISprite iconMissile2;
    public UISprite iconMissile3;
    public UILabel lblMissile1;
    public UILabel lblMissile2;
    public UILabel lblMissile3;
    public UILabel lblSupport;
    public UILabel lblAntiMissile;

    END_REASON EndReason;
    int Score, Prize, LeaguePrize, Missile1Ammo, Missile2Ammo, Missile3Ammo, SupportAmmo, AntiMissileAmmo;

    public static WidgetStrikeEnded Me;

    void Start ()
    {
        Me = this;

        MainContainer = transform.Find("Main Container").gameObject.GetComponent<UIWidget>();

        HideAll();
    }

    void OnEnable()
    {
        HideAll();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        Player.Me.FarCameraAnim.SetFloat("AnimSpeed", 0.35f);

        var main = ParticleBack.main;

        // A value other than these four leaves EndReason and the particle colour as they were on
        // the previous call.
        if (widgetData[0] == "Defeat")
        {
            EndReason = END_REASON.Defeat;
            main.startColor  = colDefeat;
        }
        else if (widgetData[0] == "Victory")
        {
            EndReason = END_REASON.Victory;
            main.startColor = colVictory;
        }
        else if (widgetData[0] == "ToHangar")
        {
            EndReason = END_REASON.ToHangar;
            main.startColor = colVictory;
        }
        else if (widgetData[0] == "LostConnection")
        {
            EndReason = END_REASON.LostConnection;
            main.startColor = colVictory;
        }

        SoundManager.PlayMissionFinishMusic(EndReason);

        // Stops a ScoreAnimations run left over from an earlier showing before the new results are
        // loaded.
        StopAllCoroutines();

        PacketManager.MissionFinished(EndReason, out Score, out Prize, out LeaguePrize, out Missile1Ammo, out Missile2Ammo, out Missile3Ammo, out SupportAmmo, out AntiMissileAmmo);

        //Score
        lblKills.text = string.Format("{0:N0}", Player.Me.MyOnlinePlayer.Kills);

        lblDeaths.text = string.Format("{0:N0}", Player.Me.MyOnlinePlayer.Deaths);

        lblScore.text = string.Format("{0:N0}", Score);

        lblPrize.text = string.Format("{0:N0}", Prize);

        // The league prize always gets a leading plus sign; for example, 1500 becomes "+1,500"
        // under comma grouping.
        lblLeaguePrize.text = string.Format("+{0:N0}", LeaguePrize);

        //Missiles
        iconMissile1.spriteName = string.Format("Missile {0}", CommonDB.Missiles[Player.Slot1UID].SprNo);
        iconMissile2.spriteName = string.Format("Missile {0}", CommonDB.Missiles[Player.Slot2UID].SprNo);
        iconMissile3.spriteName = string.Format("Missile {0}", CommonDB.Missiles[Player.Slot3UID].SprNo);

        lblMissile1.text = AddMissileFormat(Missile1Ammo);
        lblMissile2.text = AddMissileFormat(Missile2Ammo);
        lblMissile3.text = AddMissileFormat(Missile3Ammo);

        lblSupport.text = AddMissileFormat(SupportAmmo);
        lblAntiMissile.text = AddMissileFormat(AntiMissileAmmo);

        Wings.Init(EndReason);
    }

    void HideAll()
    {
        // Page 1 is where ScoreAnimations leaves the panel, so the page easing in Update starts
        // from that same spot.
        PageNo = 1;

        ScoreContainer.transform.localPosition = Vector3.zero;

        lblKills.gameObject.SetActive(false);
        lblDeaths.gameObject.SetActive(false);
        lblScore.gameObject.SetActive(false);
        lblPrize.gameObject.SetActive(false);

        lblLeaguePrize.gameObject.SetActive(false);

        objMainScoresBack.SetActive(false);

        btnToHangar.gameObject.SetActive(false);

        btnPlayAgain.gameObject.SetActive(false);
        // Re-enabled here because an earlier showing with OperationUID 0 may have disabled it.
        btnPlayAgain.isEnabled = true;

        foreach (ParticleSystem eff in effStartScores) eff.gameObject.SetActive(false);

        foreach (UIButton btn in btnLeftRight) btn.gameObject.SetActive(false);
    }

    IEnumerator ScoreAnimations()
    {
        var desScoreBackAlpha = 0.6f;

        float waitBetweenScores = 0.5f;

        sprMainScoresBack.alpha = 0;
        objMainScoresBack.SetActive(true);

        // A league prize adds a 1.5 s lead-in: 0.5 s before its label appears and 1 s after.
        if (LeaguePrize > 0)
        {
            yield return new WaitForSeconds(0.5f);

            lblLeaguePrize.gameObject.SetActive(true);

            yield return new WaitForSeconds(1f);
        }

        foreach (ParticleSystem eff in effStartScores) eff.gameObject.SetActive(true);

        while (sprMainScoresBack.alpha < desScoreBackAlpha) sprMainScoresBack.alpha += Time.deltaTime * 0.1f;
        sprMainScoresBack.alpha = desScoreBackAlpha;

        lblKills.gameObject.SetActive(true);
        yield return new WaitForSeconds(waitBetweenScores);

        lblDeaths.gameObject.SetActive(true);
        yield return new WaitForSeconds(waitBetweenScores);

        lblScore.gameObject.SetActive(true);
        yield return new WaitForSeconds(waitBetweenScores);

        lblPrize.gameObject.SetActive(true);
        yield return new WaitForSeconds(2f);

        var scoreTrans = ScoreContainer.transform;

        // Eases the panel toward ScoreContainerDesPosx and stops within 10 units, then snaps into
        // place. If ScoreContainerDesPosx + 10 is 0 or more, the loop never runs from x = 0 and
        // the snap does the whole move.
        while (scoreTrans.localPosition.x > ScoreContainerDesPosx + 10)
        {
            scoreTrans.localPosition = Vector3.Lerp(scoreTrans.localPosition, new Vector3(ScoreContainerDesPosx, 0, 0), 10f * Time.deltaTime);
            yield return null;
        }

        scoreTrans.localPosition = new Vector3(ScoreContainerDesPosx, 0, 0);

        yield return new WaitForSeconds(0.5f);

        if (MissionManager.OperationUID == 0 ) btnPlayAgain.isEnabled = false; //if trial mission

        btnToHangar.gameObject.SetActive(true);

        btnPlayAgain.gameObject.SetActive(true);

        // Activating the arrows also turns on the page easing in Update, which checks
        // btnLeftRight[0].
        foreach (UIButton btn in btnLeftRight) btn.gameObject.SetActive(true);

        yield return null;
    }

    /// <summary>
    /// Only positive counts get a plus sign: 3 gives "+3", 0 gives "0", and -2 gives "-2".
    /// </summary>
    string AddMissileFormat(int missileCnt)
    {
        return string.Format("{0}{1:N0}", missileCnt > 0 ? "+" : "", missileCnt);
    }

    void Update()
    {
        base.Update();

        MainContainer.alpha = ShowPercent;

        if (btnLeftRight[0].gameObject.activeInHierarchy)
        {
            var scoreTrans = ScoreContainer.transform;
            scoreTrans.localPosition = Vector3.Lerp(scoreTrans.localPosition, new Vector3(PageNo * ScoreContainerDesPosx, 0, 0), 10f * Time.deltaTime);
        }
    }

    public void btnLeft_Clicked()
    {
        PageNo--;

        // Stepping left from page 0 wraps to page 1, so the two pages cycle.
        if (PageNo < 0) PageNo = 1;
    }

    public void btnRight_Clicked()
    {
        PageNo++;

        if (PageNo > 1) PageNo = 0;
    }

    public void WingAnimationFinished()
    {
        StartCoroutine(ScoreAnimations());
    }

    /// <summary>
    /// Holding the background runs the game at triple speed, which also shortens the reveal's
    /// WaitForSeconds pauses. Releasing it restores normal speed.
    /// </summary>
    public void BackCollider_Pressed()
    {
        Time.timeScale = 3;
    }

    public void BackCollider_Released()
    {
        Time.timeScale = 1;
    }

    public void btnToHangar_Clicked()
    {
        GUIManager.GoToSection(SECTION.LoadScene, "Hangar");
    }

    public void btnPlayAgain_Clicked()
    {
        if (MissionManager.IsOfflineOperation) 
        {
            // Offline operations reload the scene named "OperationUID#MissionNo", such as "4#2".
            // Online ones open the search popup. If neither flag is set, the click does nothing.
            GUIManager.GoToSection(SECTION.LoadScene, string.Format("{0}#{1}", MissionManager.OperationUID, MissionManager.MissionNo));
        }
        else if (MissionManager.IsOnlineOperation)
        {
            GUIManager.ShowPopupMessage(POPUP.OnlineSearch, MissionManager.OperationUID.ToString());
        }
    }
}
