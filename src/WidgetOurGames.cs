/*
 * Carousel of other games from CommonDB.OurGames with an install reward. UpdateGUIInfo shows the
 * current entry's prize, restarts the image load and picks one of the install, install-for-prize
 * and installed states. The arrow handlers step ItemIndex around the list and redraw. The image
 * coroutine reads a cached .dat copy from persistent storage, or else downloads the image and
 * caches it. btnInstall_Clicked grants the prize once the app is found installed, and otherwise
 * asks the plugin to show the app.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.Networking;


public class WidgetOurGames : MenuWidget 
{
    UIWidget CenterContainer;
    public GUIWaiting waiting;
    public UITexture texMain;
    public UILabel lblPrize;
    public UILabel lblInstall;
    public UIButton btnInstallPrize;
    public UIButton btnInstall;
    public GameObject objInstalled;
    public Texture2D texBlack;

    int ItemIndex = 0;
    Coroutine loadCoroutine;
    Texture2D texLoaded;
    void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);
    }

    public override void UpdateGUIInfo()
    {
        base.UpdateGUIInfo();
        CommonDB.OurGameData dbOurGame = CommonDB.OurGames[ItemIndex];
        lblPrize.text = string.Format("+{0:N0}", (int)dbOurGame.Prize);
        
        // Stops any load still running so that a late download cannot overwrite the image of the
        // newly selected entry.
        if (loadCoroutine != null) StopCoroutine(loadCoroutine);
        loadCoroutine = StartCoroutine(LoadTexture(dbOurGame.ImagePath));
        // All three states start hidden. The branches below turn one on, and some do so only later
        // from the install-check callback.
        btnInstall.gameObject.SetActive(false);
        btnInstallPrize.gameObject.SetActive(false);
        objInstalled.gameObject.SetActive(false);



        if (dbOurGame.Prize > 0)
        {
            // A bundle tag of 0 means the prize has not been claimed yet, and btnInstall_Clicked
            // sets it to 1.
            if (ZenrilorAnalytics.GetTag<int>(dbOurGame.Bundle, 0) == 0)
            {
                btnInstallPrize.gameObject.SetActive(true);

                AndroidPlugin.CheckInstalledProgram(dbOurGame.Bundle, delegate (bool ok)
                {
                    if (ok)
                    {
                        lblInstall.text = GameDic.tr(Dic.get_prize);
                    }
                    else
                    {
                        lblInstall.text = GameDic.tr(Dic.install_get_prize);
                    }
                });
            }
            else
            {
                objInstalled.gameObject.SetActive(true);
            }
        }
        else
        {
            AndroidPlugin.CheckInstalledProgram(dbOurGame.Bundle, delegate (bool ok)
            {
                if (ok)
                {
                    objInstalled.gameObject.SetActive(true);
                }
                else
                {
                    btnInstall.gameObject.SetActive(true);
                }
            });
        }
    }

    public void Right_Clicked()
    {
        ItemIndex++;
        ItemIndex %= CommonDB.OurGames.Length;
        UpdateGUIInfo();
    }

    public void Left_Clicked()
    {
        // Adding Length - 1 steps back without going negative, so with 4 games, index 0 becomes 3.
        ItemIndex += CommonDB.OurGames.Length-1;
        ItemIndex %= CommonDB.OurGames.Length;
        UpdateGUIInfo();

    }

    public void btnInstall_Clicked()
    {
        CommonDB.OurGameData dbOurGame = CommonDB.OurGames[ItemIndex];
        AndroidPlugin.CheckInstalledProgram(dbOurGame.Bundle, delegate (bool ok)
        {
            if (ok)
            {
                // Granted only when the check finds the app installed. The bundle tag set to 1
                // right after keeps UpdateGUIInfo from offering the prize again.
                GameManager.Client.gold += (int)dbOurGame.Prize;
                PacketManager.ClientUpdate("gold");
                ZenrilorAnalytics.SetTag(dbOurGame.Bundle, 1);
                GUIManager.GoBacK();
                GUIManager.UpdateGUIGold();
            }
            else
            {
                AndroidPlugin.ShowApp(dbOurGame.Bundle);
            }
        });
    }

    public void texMain_Clicked()
    {
        AndroidPlugin.ShowApp(CommonDB.OurGames[ItemIndex].Bundle);
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;
    }


    IEnumerator LoadTexture(string image_path)
    {
        texMain.mainTexture = texBlack;
        waiting.gameObject.SetActive(true);
        // Only the last texture made here is kept, and it is destroyed before a new one replaces
        // it.
        if (texLoaded != null) Destroy(texLoaded);
        Texture2D tex = texLoaded = new Texture2D(1280, 720);
        // The cache name swaps .jpg for .dat, so images.jpg is looked up as images.dat.
        if (File.Exists(Application.persistentDataPath + "/" + image_path.Replace(".jpg",".dat")))
        {
            ZenrilorDebug.Log("Texture Exists: " + image_path);
            tex.LoadImage(File.ReadAllBytes(Application.persistentDataPath + "/" + image_path.Replace(".jpg", ".dat")));
            texMain.mainTexture = tex;
        }
        else
        {
            
            string URL = string.Format("http://{0}/api/{1}/files/{2}?p={3}",
                ServerManager.IPAddress,
                ServerManager.ProjectName,
                image_path, ServerManager.PortNo
            );

            UnityWebRequest wwwTex = UnityWebRequest.Get(URL);
            yield return wwwTex.SendWebRequest();

            try
            {
                if (!(wwwTex.isNetworkError || wwwTex.isHttpError))
                {
                    ZenrilorDebug.Log("Texture Downloaded: " + image_path);
                    // Bytes are written to the cache before decoding, so the next visit reads the
                    // file instead of the server.
                    File.WriteAllBytes(Application.persistentDataPath + "/" + image_path.Replace(".jpg", ".dat"), wwwTex.downloadHandler.data);
                    tex.LoadImage(wwwTex.downloadHandler.data);
                    texMain.mainTexture = tex;
                }
                else
                {
                    Debug.LogError(wwwTex.error);
                }
            }
            catch (System.Exception exc)
            {
                ZenrilorDebug.LogError(exc.Message);
            }
            wwwTex.Dispose();

        }


        // Reached on both the cache and download paths, including after a failed request.
        waiting.gameObject.SetActive(false);
    }

}
