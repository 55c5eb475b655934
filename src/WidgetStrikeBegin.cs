/*
 * Plays the intro before a strike mission starts and then flags the local pilot as ready. SetData
 * stops any running intro and starts Start_co again. Start_co branches on the operation: a timed
 * logo splash for one career mission, or the operation name and description followed by the wave
 * number for Endless. For the online modes, ally and enemy cards slide in from both sides. Except
 * for a debug shortcut, each branch starts the jet audio and ends by setting MyPilot.IsReady,
 * after which the mission proceeds.
 */
using System.Collections.Generic;
using UnityEngine;

public class WidgetStrikeBegin : MenuWidget {

	private UIWidget MainContainer;

	/// <summary>
	/// Kept so SetData can stop an intro that is still running before starting a new one.
	/// </summary>
	Coroutine startCoroutine;
    public UILabel lblMainText;
    public GUITypeWrite lblDescription;
    public ParticleSystem[] startEffects;


	[Header("Tutorial ----------------------------------------------------")]
	public GameObject objTutorial;
	public UISprite backTutorial;
	public UITexture texZenrilorGames;
	public UILabel lblPresents;
	public UITexture texLogo;


	[Header("Endless -----------------------------------------------------")]
	public GameObject objEndless;
	public UILabel lblWaves;
	public ParticleSystem[] waveEffects;

	[Header("Online -------------------------------------------------------")]
	public GameObject objTeamOnline;
	/// <summary>
	/// Allies fill slots upward from 0 and enemies fill downward from 7; the slide-in moves rows
	/// 0..3 on the left and 7..4 on the right.
	/// </summary>
	public GUITopPlayer[] Players = new GUITopPlayer[8];
	public Color colAlly;
	public Color colAllyHollow;
	public Color colEnemy;
	public Color colEnemyHollow;
	public UISprite iconVS;
	public AnimationCurve curvOnlinePlayer;
	/// <summary>
	/// Per row: x scales time, y is the slide distance and z delays the start, as used in the
	/// slide-in formula.
	/// </summary>
	public Vector3[] adjOnlinePlayerRows = new Vector3[4];


	void Start()
	{
		MainContainer = transform.Find("Main Container").GetComponent<UIWidget>();
		lblDescription.SetText("");
		texLogo.gameObject.SetActive(false);

		objTutorial.SetActive(false);
		objEndless.SetActive(false);
		objTeamOnline.SetActive(false);
	}

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
        if (startCoroutine != null) StopCoroutine(startCoroutine);
        // WaitForSeconds runs on scaled time, so a time scale left at 0 would stall the intro.
        Time.timeScale = 1f;
        startCoroutine = StartCoroutine(Start_co());
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();
    }

    System.Collections.IEnumerator Start_co()
    {

        // Any DebugMode but Release skips the intro entirely and marks the pilot ready at once.
        if (GameManager.Me.DebugMode != DebugMODE.Release)
        {
            Player.Me.AudJet.Play();
			Player.Me.MyPilot.IsReady = true;
            yield break;
        }

        lblMainText.gameObject.SetActive(false);
        lblDescription.gameObject.SetActive(false);

        lblMainText.alpha = 0f;
        lblDescription.lblMain.alpha = 0f;

		objTutorial.SetActive(false);
		objEndless.SetActive(false);
		objTeamOnline.SetActive(false);

        foreach (ParticleSystem obj in startEffects)
        {
            obj.gameObject.SetActive(false);
        }

		// The splash sequence runs only for Career mission 15; every other operation takes the
		// else branch.
		if(MissionManager.OperationUID==(int)OPERATION_TYPE.Career && MissionManager.MissionNo == 15)
		{
			backTutorial.alpha = 1f;
			texZenrilorGames.alpha = 0f;
			lblPresents.alpha = 0f;
			texLogo.alpha = 0f;
			texLogo.gameObject.SetActive(false);
			objTutorial.SetActive(true);

			yield return new WaitForSeconds(1f);
			// Adding deltaTime each frame reaches 0.95 in about one second; lblPresents copies the
			// splash texture's alpha.
			while(texZenrilorGames.alpha < 0.95f)
			{
				lblPresents.alpha = texZenrilorGames.alpha += Time.deltaTime;
				yield return null;
			}
			texZenrilorGames.alpha = 1;
			lblPresents.alpha = 1;
			yield return new WaitForSeconds(1.5f);
			while(lblPresents.alpha > 0.05f)
			{
				lblPresents.alpha -= Time.deltaTime*2;
				texZenrilorGames.alpha = lblPresents.alpha;
				yield return null;
			}
			lblPresents.alpha = 0f;
			texZenrilorGames.alpha = 0f;
			texLogo.gameObject.SetActive(true);

			while(texLogo.alpha < 0.95f)
			{
				texLogo.alpha += Time.deltaTime;
				yield return null;
			}
			texLogo.alpha = 1f;
			yield return new WaitForSeconds(3f);
			// The far-camera animation starts while the logo is still fully visible, before it
			// fades.
			Player.Me.FarCameraAnim.SetTrigger("Start");
			Player.Me.FarCameraAnim.SetFloat("AnimSpeed", 1f);

			while(texLogo.alpha > 0.05f)
			{
				texLogo.alpha -= Time.deltaTime*2f;
				// The backdrop stays 0.3 above the fading logo, then both are set to zero.
				backTutorial.alpha = texLogo.alpha + 0.3f;
				yield return null;
			}
			texLogo.alpha = 0f;
			backTutorial.alpha = 0f;

            Player.Me.AudJet.Play();
            yield return new WaitForSeconds(6f);
            Player.Me.MyPilot.IsReady = true;
            yield break;

		}
		else
		{
			lblMainText.gameObject.SetActive(true);
			lblDescription.gameObject.SetActive(true);

			CommonDB.OperationData opData = CommonDB.Operations[MissionManager.OperationUID];
			lblMainText.text = opData.Name;
			lblDescription.SetText(opData.Description);
			

			yield return new WaitForSeconds(0.5f);
			foreach (ParticleSystem obj in startEffects){
				obj.gameObject.SetActive(true);
			}
			// Lerping at rate 3 only approaches 1, so the loop stops at 0.95 and the alpha is then
			// set to 1.
			while (lblMainText.alpha < 0.95f)
			{
				lblMainText.alpha = Mathf.Lerp(lblMainText.alpha, 1, Time.deltaTime * 3);
				yield return null;
			}
			lblMainText.alpha = 1;

			yield return new WaitForSeconds(0.5f);

			switch ( MissionManager.OperationUID )
			{
				case (int)OPERATION_TYPE.Endless:
					lblWaves.alpha = 0;
					lblWaves.text = string.Format("{0:N0}", MissionManager.WaveNo);
					
					lblWaves.gameObject.SetActive(true);
					foreach (ParticleSystem obj in waveEffects)
					{
						obj.gameObject.SetActive(false);
					}

					objEndless.SetActive(true);

					foreach (ParticleSystem obj in waveEffects)
					{
						obj.gameObject.SetActive(true);
					}

					while (lblWaves.alpha < 0.95f)
					{
						lblWaves.alpha = Mathf.Lerp(lblWaves.alpha, 1, Time.deltaTime * 10f);
						yield return null;
					}

					Player.Me.AudJet.Play();

					yield return new WaitForSeconds(4f);
	
					// A single value fades the wave, title and description labels together; the
					// loop ends below 0.01.
					float alpha = 1f;
					while (lblWaves.alpha > 0.01f)
					{
						alpha = Mathf.Lerp(alpha, 0, Time.deltaTime * 6f);
						lblMainText.alpha = lblWaves.alpha = lblDescription.lblMain.alpha = alpha;
						yield return null;
					}
					Player.Me.MyPilot.IsReady = true;
					yield return null;
					break;
				case (int)OPERATION_TYPE.Online:
				case (int)OPERATION_TYPE.HighMountain:
				case (int)OPERATION_TYPE.IronMountain:
					float elapsed = 0f;
					iconVS.gameObject.SetActive(true);
					objTeamOnline.SetActive(true);
					int allies = 0;
					int enemies = 0;
					foreach (OnlinePlayer p in MissionManager.OnlinePlayers)
					{
						// More allies or enemies than the eight slots allow would run past the
						// array.
						string name = GUIManager.LangFix(p.sharedData.name);
						string iconName = string.Format(GameDic.tr(Dic.rank_icon), p.sharedData.league);
						if(p.sharedData.team == Player.Me.MyPilot.Team){
							Players[allies].sprBack.color = colAlly;
							Players[allies].sprBackHollow.color = colAllyHollow;
							Players[allies].lblPlayerName.text = name;
							Players[allies].icnLeague.spriteName = iconName;
							allies++;
						}else{
							Players[7-enemies].sprBack.color = colEnemy;
							Players[7-enemies].sprBackHollow.color = colEnemyHollow;
							Players[7-enemies].lblPlayerName.text = name;
							Players[7-enemies].icnLeague.spriteName = iconName;
							enemies++;
						}
					}
					// The cards slide for 2 seconds; rows sit at y 40, -50, -140 and -230, and
					// enemies mirror allies in x.
					while(elapsed < 2f)
					{
						for(int i = 0; i < 4; i++)
						{
							float movement = adjOnlinePlayerRows[i].y * curvOnlinePlayer.Evaluate((elapsed - adjOnlinePlayerRows[i].z) * adjOnlinePlayerRows[i].x);
							Players[i].transform.localPosition = new Vector3(-movement, 40f-i*90f, 0f);
							Players[7-i].transform.localPosition = new Vector3(+movement, 40f-i*90f, 0f);
						}
						elapsed+=Time.deltaTime;
						yield return null;
					}
					Player.Me.AudJet.Play();
					yield return new WaitForSeconds(3f);
					Player.Me.MyPilot.IsReady = true;
					break;
				// Any other operation skips the line-up and is ready at once.
				default:
					Player.Me.AudJet.Play();
					Player.Me.MyPilot.IsReady = true;
					break;
			}
		}
    }

    void Update()
    {
        base.Update();

        if (UpdateOnSecond)
        {
            UpdateGUIInfo();
        }
    }

}
