/*
 * Runs scripted missions as coroutines on a static instance that Start assigns. StartCareer stops
 * whatever mission script is running. It then starts the tutorial for mission 15, or otherwise a
 * coroutine named Career plus (missionNo - 15), so 17 starts Career2. The tutorial walks the
 * player through steering and then through locking onto and destroying one spawned enemy.
 * Afterwards it hands off to MissionManager to end the mission.
 */
using UnityEngine;
using System.Collections;

public class Missions : MonoBehaviour {

    public static Missions Me;

	void Start () {
        Me = this;
    }

    public static void StartCareer(int missionNo) {
        Me.StopAllCoroutines();

        if (missionNo == 15) {
            Me.StartCoroutine(Me.Tutorial());
        } else {
            // String-based StartCoroutine looks the method up by name on this component at run
            // time.
            Me.StartCoroutine("Career" + (missionNo - 15));
        }
    }

    IEnumerator Tutorial() {
        Player.Me.FarCameraAnim.SetTrigger("Start");
        Player.Me.FarCameraAnim.SetFloat("AnimSpeed", 1);
        ZenrilorAnalytics.SetTag("tut_finished", 1);
        MissionManager.Me.SpawnPlayer(new OnlinePlayer(new SharedPlayerData(true)), false);
        while (!Player.Me.MyPilot.IsReady)
            yield return null;

        yield return new WaitForSeconds(0.5f);
        // ShowMessage sets timeScale to 0 and WaitForSeconds counts scaled time, so each short
        // wait after a message only elapses once the message is hidden; queued messages therefore
        // appear one after another.
        IncomingMessage.ShowMessage(ASSISTANT.Girl, GameDic.missionScript("%tut_1%"));
        yield return new WaitForSeconds(0.1f);
        IncomingMessage.ShowMessage(ASSISTANT.Girl, GameDic.missionScript("%tut_2%"));
        WidgetStrike.Me.lblMissionObjective.SetText(GameDic.missionScript("%tut_obj_1%"));
        yield return new WaitForSeconds(0.1f);

        WidgetStrike.Me.tutHand.SetActive(true);
        bool moveX = false;
        bool moveY = false;
        // Roll and pitch input must each exceed 0.05 in magnitude on some frame, not necessarily
        // on the same frame.
        while (!moveX || !moveY) {
            if (Mathf.Abs(InputControls.RollAmount) > 0.05f)
                moveX = true;
            if (Mathf.Abs(InputControls.PitchAmount) > 0.05f)
                moveY = true;
            yield return null;
        }
        WidgetStrike.Me.tutHand.SetActive(false);

        yield return new WaitForSeconds(1);
        IncomingMessage.ShowMessage(ASSISTANT.Girl, GameDic.missionScript("%tut_3%"));
        yield return new WaitForSeconds(0.1f);
        IncomingMessage.ShowMessage(ASSISTANT.Girl, GameDic.missionScript("%tut_4%"));
        yield return new WaitForSeconds(0.1f);
        IncomingMessage.ShowMessage(ASSISTANT.Girl, GameDic.missionScript("%tut_5%"));
        WidgetStrike.Me.lblMissionObjective.SetText(GameDic.missionScript("%tut_obj_2%"));

        CommonDB.FighterData fighter = CommonDB.Fighters[0];
        // Spawns one enemy 300 units ahead of the player, with an id suffix from 111111 to 999998,
        // since integer Random.Range excludes its upper bound.
        AIAirForce enemy1 = MissionManager.Me.SpawnAIAirForce(
            new Pilot(fighter.Name, "AIS" + Random.Range(111111, 999999), 1, PILOT.AI, AI_MODE.None),
            Player.Me.transform.position + Player.Me.transform.forward * 300,
            new InstrumentProps(0, 200, 0, 0, 0, 10, 10, false, false, false, false, false,
                2, 5, 30, 2, 2, 30, 60, fighter.Radar * 50f, fighter.Radar * 100f));
        // Waits until the enemy's LockTimePassed reaches 0.4, then shows the missile hints until
        // the enemy is dead.
        while (enemy1.LockTimePassed < 0.4f)
            yield return null;

        yield return new WaitForSeconds(0.1f);
        IncomingMessage.ShowMessage(ASSISTANT.Girl, GameDic.missionScript("%tut_6%"));
        WidgetStrike.Me.lblMissionObjective.SetText(GameDic.missionScript("%tut_obj_3%"));
        foreach (GameObject effect in WidgetStrike.Me.tutMissileEffects)
            effect.SetActive(true);
        while (!enemy1.IsDead)
            yield return null;
        foreach (GameObject effect in WidgetStrike.Me.tutMissileEffects)
            effect.SetActive(false);

        yield return new WaitForSeconds(6);
        IncomingMessage.ShowMessage(ASSISTANT.Girl, GameDic.missionScript("%tut_7%"));
        WidgetStrike.Me.lblMissionObjective.SetText(GameDic.missionScript("%tut_obj_4%"));
        yield return new WaitForSeconds(0.1f);
        GUIManager.ShowPopupMessage(POPUP.ChangeName, "");
        IncomingMessage.ShowMessage(ASSISTANT.Girl, GameDic.missionScript("%tut_8%"));
        yield return new WaitForSeconds(0.5f);
        // Started on MissionManager rather than here, so StopAllCoroutines on this component does
        // not cancel the mission end.
        MissionManager.Me.StartCoroutine(MissionManager.Me.EndMission(END_REASON.Victory, END_CAM.FarCamera, 0));

        yield return null;

    }
}
