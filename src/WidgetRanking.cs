/*
 * Runs a two-tab ranking screen: a trophy leaderboard and a top-waves list. Start clones a hidden
 * sample row once for each slot. Pressing a tab shows its list, moves the arrow under the button,
 * resets the scroll after a short delay and asks PacketManager for that board. When the response
 * arrives, UpdateLeaderBoard fills the pre-built rows and the player's own rank label. The
 * TopPlayers and TopWaves arrays made in Start are what UpdateLeaderBoard writes into, so Start
 * has to run before any board data arrives.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Resources;
using UnityEngine;

public class WidgetRanking : MenuWidget
{
    public UIWidget wdgLeaderBoard;
    public UIWidget wdgTopWave;
    public UISprite icnDownArrow;
    public UIButton btnLeaderBoard;
    public UIButton btnTopWave;
    public GUITopPlayer SampleTopPlayer;
    public GUITopPlayer SampleTopWave;
    [Header("Ranking")]
    public UILabel lblMyScore;
    public UILabel lblMyRankScore;
    [Header("Waves")]
    public UILabel lblMyWave;
    public UILabel lblMyRankWave;
    public UIScrollBar scrlLeaderBoard;
    public UIScrollBar scrlTopWaves;
    public int ItemDistant;
    public int TopPlayerCnt;
    public int TopWaveCnt;

    private GUITopPlayer[] TopPlayers;
    private GUITopPlayer[] TopWaves;

    private UIWidget CenterContainer;
    // Use this for initialization
    private void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();

        // The sample is switched on before cloning so that every clone starts active, and it is
        // switched off again afterwards so that only the numbered copies show.
        SampleTopPlayer.gameObject.SetActive(true);
        TopPlayers = new GUITopPlayer[TopPlayerCnt];
        for (int i = 0; i < TopPlayerCnt; i++)
        {
            var mySmallTopPlayer = Instantiate(SampleTopPlayer.gameObject, SampleTopPlayer.transform.position, SampleTopPlayer.transform.rotation).GetComponent<GUITopPlayer>();
            mySmallTopPlayer.transform.SetParent(SampleTopPlayer.transform.parent);
            mySmallTopPlayer.transform.localScale = SampleTopPlayer.transform.localScale;
            // Rows are stacked downward from the sample's position. With ItemDistant 50, rows 0, 1
            // and 2 sit at offsets 0, -50 and -100 and are labelled ".1", ".2" and ".3".
            mySmallTopPlayer.transform.localPosition = SampleTopPlayer.transform.localPosition + new Vector3(0, -i * ItemDistant, 0);
            mySmallTopPlayer.lblNumber.text = string.Format(".{0}", i + 1);
            TopPlayers[i] = mySmallTopPlayer;
        }
        SampleTopPlayer.gameObject.SetActive(false);

        SampleTopWave.gameObject.SetActive(true);
        TopWaves = new GUITopPlayer[TopWaveCnt];
        for (int i = 0; i < TopWaveCnt; i++)
        {
            var mySmallTopWave = Instantiate(SampleTopWave.gameObject, SampleTopWave.transform.position, SampleTopWave.transform.rotation).GetComponent<GUITopPlayer>();
            mySmallTopWave.transform.SetParent(SampleTopWave.transform.parent);
            mySmallTopWave.transform.localScale = SampleTopWave.transform.localScale;
            mySmallTopWave.transform.localPosition = SampleTopWave.transform.localPosition + new Vector3(0, -i * ItemDistant, 0);
            mySmallTopWave.lblNumber.text = string.Format(".{0}", i + 1);
            TopWaves[i] = mySmallTopWave;
        }
        SampleTopWave.gameObject.SetActive(false);
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        // The string "TopWaves" opens the waves tab. Any other value, including null or empty,
        // opens the trophy leaderboard.
        if (serializedData == "TopWaves")
            this.btnTopWaves_Clicked();
        else
            this.btnLeaderBoard_Clicked();

        lblMyScore.text = string.Format("{0:N0}", GameManager.Client.score);
        lblMyWave.text = string.Format("{0:N0}", GameManager.Client.wave);
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();
    }

    /// <summary>
    /// Hides both lists and leaves no tab content showing.
    /// </summary>
    public void btnLeagueInfo_Clicked()
    {
        wdgLeaderBoard.gameObject.SetActive(false);
        wdgTopWave.gameObject.SetActive(false);
    }

    public void btnLeaderBoard_Clicked()
    {
        wdgLeaderBoard.gameObject.SetActive(true);
        wdgTopWave.gameObject.SetActive(false);
        icnDownArrow.transform.position = new Vector3(btnLeaderBoard.transform.position.x, icnDownArrow.transform.position.y, 0f);

        // The scroll bar is reset to the top a tenth of a second after the tab is activated,
        // through a name-based Invoke of the method below.
        this.Invoke("GotoPositionLeaderBoard", 0.1f);

        // Board 0 is requested here and its reply is passed in as "trophy", which selects the
        // TopPlayers rows and the score rank label.
        PacketManager.LeaderBoard(0, (body) =>
        {
            UpdateLeaderBoard("trophy", body);
            ZenrilorDebug.Log(body);
        });
    }

    public void btnTopWaves_Clicked()
    {
        wdgLeaderBoard.gameObject.SetActive(false);
        wdgTopWave.gameObject.SetActive(true);
        icnDownArrow.transform.position = new Vector3(btnTopWave.transform.position.x, icnDownArrow.transform.position.y, 0f);

        this.Invoke("GotoPositionTopWaves", 0.1f);

        // Board 1 is requested here, and its reply fills TopWaves and the wave rank label.
        PacketManager.LeaderBoard(1, (body) =>
        {
            UpdateLeaderBoard("wave", body);
            ZenrilorDebug.Log(body);
        });
    }

    public void GotoPositionLeaderBoard()
    {
        scrlLeaderBoard.value = 0;
    }
    public void GotoPositionTopWaves()
    {
        scrlTopWaves.value = 0;
    }

    public void UpdateLeaderBoard(string leaderBoardName, string body)
    {
        // Any exception, such as malformed JSON, a missing key, a non-numeric field or more rows
        // than slots, is caught silently, and rows not yet reached keep their previous text.
        try
        {
            // The reply is a JSON array of objects. Element 0 carries only "myRank", and elements
            // 1 onward are player rows.
            var Results = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(body);
            // Json.NET gives untyped integers back as long, which is why the value is unboxed as
            // long.
            var myRank = (long)Results[0]["myRank"];
            List<string> ResultList = new List<string>();

            for (int i = 1; i < Results.Count; i++)
            {
                var myRow = Results[i];
                // Each row is packed into a comma-joined string and split again below. Fields 0 to
                // 4 are name, score, xp, league number and avatar number.
                ResultList.Add(string.Format("{0},{1},{2},{3},{4}", new object[]
                {
                    myRow["name"], myRow["score"], myRow["xp"], myRow["league_no"], myRow["avatar_no"]
                }));
            }

            GUITopPlayer[] myLists = null;
            if (leaderBoardName == "trophy")
            {
                myLists = TopPlayers;
                // A rank of -1 is shown as "-". Any other value is shown as its number.
                lblMyRankScore.text = myRank == -1 ? "-" : myRank.ToString();

            }
            else if (leaderBoardName == "wave")
            {
                myLists = TopWaves;
                lblMyRankWave.text = myRank == -1 ? "-" : myRank.ToString();
            }

            // Rows fill slots in order from 0. If the reply has fewer rows than slots, the
            // remaining slots keep whatever they showed before.
            int row = 0;
            foreach (var bodyLine in ResultList)
            {
                var lineData = bodyLine.Split(',');

                myLists[row].lblPlayerName.text = GUIManager.LangFix(lineData[0]);
                myLists[row].lblPlayerTrophy.text = string.Format("{0:N0}", int.Parse(lineData[1]));
                myLists[row].lblPlayerLevel.text = string.Format("{0:N0}", CommonDB.XPtoLevel(int.Parse(lineData[2])));
                myLists[row].icnLeague.spriteName = string.Format(GameDic.tr(Dic.rank_icon), int.Parse(lineData[3]));
                var AvatarNo = int.Parse(lineData[4]);
                // An avatar number of -1 leaves the row's current avatar sprite unchanged.
                if (AvatarNo != -1)
                {
                    myLists[row].icnAvatar.spriteName = string.Format(GameDic.tr(Dic.pilot_av), AvatarNo);
                }
                // The loading indicators of a row are hidden once that row has data.
                foreach (var item in myLists[row].Waitings)
                {
                    item.gameObject.SetActive(false);
                }
                row++;
            }
        }
        catch (Exception)
        {
        }
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;
    }
}
