/*
 * Connects the client to its game server at startup and sends its HTTP API calls. Awake stores the
 * single instance in Me, which the static SendRequest uses to run its GET and PUT coroutines.
 * Awake then starts one coroutine that works through its steps in order: it resolves the server
 * address, downloads the language dictionary, looks up the country code, and then fetches and
 * loads the common database. Each request hands its HTTP status and either the body or the error
 * text plus URL to the caller's callback. The database load falls back from the fetched text to
 * the encrypted local copy, then to the bundled asset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using Firebase.Analytics;
using static GameDic;
using Firebase.RemoteConfig;

public class ServerManager : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake; SendRequest starts its coroutines on this instance, so calling it before
    /// Awake fails.
    /// </summary>
    public static ServerManager Me;
    public static string ProjectName;
    public static string PortNo;
    public static string IPAddress;
    public static string Website;

    public string CipherPassword;
    public TextMesh lblUserId;

    public GameObject UI;

    public GameManager GM;
    public TextAsset CommonDBInfo;

    public string DebugDBName= "CommonDB.info";

    [Header("Debug")]
    public bool LocalHost;

    public static void SendRequest(string kind, string strRequest, string extraInfo, Dictionary<string, object> jsonDic, Action<int, string> pmCallback) {
        string strCorrectRequest = string.Format("http://{0}:80/api/{1}/{2}?p={3}", IPAddress, ProjectName, strRequest, PortNo);
        if (extraInfo != null)
            strCorrectRequest += ("&" + extraInfo);

        if (kind == "GET") {
            Me.StartCoroutine(Me.GET(strCorrectRequest,pmCallback));
        }
        else if (kind == "PUT") {
            // A null jsonDic sends an empty body rather than the text null.
            string body = "";
            if (jsonDic != null)
                body = JsonConvert.SerializeObject(jsonDic);
            Me.StartCoroutine(Me.PUT(strCorrectRequest, body, pmCallback));

        }
    }


    /// <summary>
    /// Ten-second timeout. Only exceptions thrown by the callback on the success path are caught
    /// and logged; an exception from the callback on the error path escapes the coroutine.
    /// </summary>
    IEnumerator GET(string strCorrectRequest,Action<int,string> pmCallback) {
        UnityWebRequest www = UnityWebRequest.Get(strCorrectRequest);
        www.timeout = 10;
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            pmCallback((int)www.responseCode, www.error + "\nReqUrl: " + strCorrectRequest+"\n");
        }
        else
        {
            try
            {
                pmCallback((int)www.responseCode, www.downloadHandler.text);
            }
            catch (Exception ex)
            {
                ZenrilorDebug.LogError("Call Back Error : " + ex.Message + "\nReqUrl: " + strCorrectRequest+"\n" + ex.StackTrace);
            }

        }
        www.Dispose();
    }

    /// <summary>
    /// Same flow as GET, but sends the body as JSON in chunked mode.
    /// </summary>
    IEnumerator PUT(string strCorrectRequest, string body, Action<int, string> pmCallback) {
        UnityWebRequest www = UnityWebRequest.Put(strCorrectRequest,body);
        www.chunkedTransfer = true;
        www.timeout = 10;
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            pmCallback((int)www.responseCode, www.error + "\nReqUrl: " + strCorrectRequest+"\n");
        }
        else
        {
            try
            {
                pmCallback((int)www.responseCode, www.downloadHandler.text);
            }
            catch (Exception ex)
            {
                ZenrilorDebug.LogError("Call Back Error : " + ex.Message + "\nReqUrl: " + strCorrectRequest+"\n" + ex.StackTrace);
            }

        }
        www.Dispose();
    }

    /// <summary>
    /// Order matters: Me must be set before any request, and GM.Init must run before
    /// RefreshIPAdress eventually loads the common database. The camera and UI stay on until
    /// LoadCommonDB turns them off.
    /// </summary>
    void Awake()
    {
        Me = this;
        lblUserId.text = GameClient.MainId;

        //Always Needs To be Before CommonDB Load
        GM.Init();

        StartCoroutine(RefreshIPAdress());

        GetComponent<Camera>().enabled = true;
        UI.SetActive(true);
    }

    /// <summary>
    /// A null strDatabase means the local encrypted copy is used. A successful load is encrypted
    /// and written back, so it becomes the next fallback.
    /// </summary>
    void LoadCommonDB(string strDatabase)
    {

        try
        {
            ZenrilorDebug.Log("CommonDB Loading Info Started...");

            if (strDatabase == null)
            {
                // If reading or decrypting the local file fails here, the outer catch shows the
                // exit message without trying the bundled asset.
                strDatabase = Cipher.Decrypt(File.ReadAllText(CommonDB.LocalPath));
            }
            try
            {
                CommonDB.LoadInfo(strDatabase);
                File.WriteAllText(CommonDB.LocalPath, Cipher.Encrypt(strDatabase));
            }
            catch (Exception ex)
            {
                Debug.LogError("Unable To load New Database:" + ex.Message + " \nOld database will be used instead");
                try
                {
                    strDatabase = Cipher.Decrypt(File.ReadAllText(CommonDB.LocalPath));
                    CommonDB.LoadInfo(strDatabase);
                }
                catch (Exception updateCommonDbExecption)
                {
                    Debug.LogError("Unable To load Failsafe Database:" + updateCommonDbExecption.Message + " \nDefault database will be used instead");
                    // The last resort is the asset bundled with the build.
                    CommonDB.LoadInfo(CommonDBInfo.text);
                }
            }

            ZenrilorDebug.Log("DB Load Info Done");

            //Init game objects
            GM.EnableMainGameObjects();

            //Change Camera
            Invoke("DisableCamera", 0.1f);

            //Disable UI
            UI.SetActive(false);
        } catch (Exception ex)
        {
            // Any failure outside the inner fallbacks, including in EnableMainGameObjects, hides
            // the UI and shows an exit message.
            UI.SetActive(false);
            AndroidPlugin.ShowExitMessage("Error", GameDic.tr(Dic.unexpected_error_sys));
            Debug.LogError(ex.Message);
        }
    }

    /// <summary>
    /// Each step waits for the one before it, and a failed request is logged and skipped instead of
    /// stopping the chain.
    /// </summary>
    IEnumerator RefreshIPAdress()
    {

        string strReq = string.Format("http://{0}/games/{1}.php", Website, ProjectName);
        UnityWebRequest wwwIP = UnityWebRequest.Get(strReq);
        yield return wwwIP.SendWebRequest();
        try
        {
            if (!wwwIP.isNetworkError && !wwwIP.isHttpError)
            {
                // Decrypted before it is stored: text that is not cipher text throws here and is not kept.
                ZenrilorDebug.Log("IP Adress Changed: " + Cipher.Decrypt(wwwIP.downloadHandler.text));
                PlayerPrefs.SetString("IPAdress", wwwIP.downloadHandler.text);
                PlayerPrefs.Save();
            }
        }
        catch (Exception err)
        {
            ZenrilorDebug.LogError(err.Message);

        }
        wwwIP.Dispose();

        yield return null;

        if (!PlayerPrefs.HasKey("IPAdress"))
        {
            PlayerPrefs.SetString("IPAdress", Cipher.Encrypt(IPAddress));
            PlayerPrefs.Save();
        }

        IPAddress = Cipher.Decrypt(PlayerPrefs.GetString("IPAdress"));
        PacketManager.Ping(null);

        //Getting Dictionary
        string dicPath = string.Format(CommonDB.LocalDicPath, Lang.EnumLang);
        // The placeholders are out of order on purpose: {3} is the language and {2} is PortNo, so
        // port 5000 yields files/Dic<lang>.txt?p=5000.
        strReq = string.Format("http://{0}:80/api/{1}/files/Dic{3}.txt?p={2}", IPAddress, ProjectName, PortNo, Lang.EnumLang);
        UnityWebRequest wwwDic = UnityWebRequest.Get(strReq);
        yield return wwwDic.SendWebRequest();
        try
        {
            if (!wwwDic.isNetworkError && !wwwDic.isHttpError)
            {
                // The local dictionary is overwritten only after a successful download; Lang.Init
                // runs whatever the outcome.
                File.WriteAllText(dicPath, wwwDic.downloadHandler.text);
            }
            else
            {
                ZenrilorDebug.LogError(wwwDic.error);
            }

        }
        catch (Exception err)
        {
            ZenrilorDebug.LogError(err.Message);
        }
        wwwDic.Dispose();

        Lang.Init();
        yield return null;

        //Finding Country Code
        CommonDB.CountryCode = "";
        // CountryCode is cleared first, so a failed lookup leaves it empty rather than stale.
        UnityWebRequest wwwCC = UnityWebRequest.Get("http://ip-api.com/json");
        yield return wwwCC.SendWebRequest();
        try
        {
            if (!wwwCC.isNetworkError && !wwwCC.isHttpError)
            {
                Dictionary<string, string> jsonDicCC = JsonConvert.DeserializeObject<Dictionary<string, string>>(wwwCC.downloadHandler.text);
                // A reply without countryCode throws KeyNotFoundException, which the catch below
                // logs.
                CommonDB.CountryCode = jsonDicCC["countryCode"];
                ZenrilorDebug.Log(string.Format("Country Code: {0}", CommonDB.CountryCode));
            }
            else
            {
                ZenrilorDebug.LogError(wwwCC.error);
            }

        }
        catch (Exception err)
        {
            ZenrilorDebug.LogError("Unable to Get Country Code : " + err.Message);
        }
        wwwCC.Dispose();
        yield return null;

        // On first run this seeds the local file from the bundled asset, so that LoadCommonDB's
        // fallbacks have something to read.
        if (!File.Exists(CommonDB.LocalPath))
        {
            ZenrilorDebug.Log("Writing CommonDB for the first time");
            File.WriteAllText(CommonDB.LocalPath, Cipher.Encrypt(CommonDBInfo.text));
        }



        string newDBName = "CommonDB.info";


        // Release builds take the name from remote config and keep the default name if that
        // throws; other modes use DebugDBName.
        if (GM.DebugMode == DebugMODE.Release)
        {
            //Getting DB file name
            
            try
            {
                newDBName = FirebaseRemoteConfig.GetValue("db_name").StringValue;
                ZenrilorDebug.Log("CommonDB Remote file: " + newDBName);
            }
            catch (Exception err)
            {
                ZenrilorDebug.Log("Unable to Fetch CommonDB " + err.Message);
            }
        }
        else
        {
            newDBName = DebugDBName;
        }


        // A null string passed to this callback makes LoadCommonDB use the local copy.
        PacketManager.GetCommonDB(newDBName, (strDatabase) =>
        {
            LoadCommonDB(strDatabase);
        });
    }

    /// <summary>
    /// Called by name through Invoke in LoadCommonDB, so renaming it silently breaks that call.
    /// </summary>
    void DisableCamera()
    {
        GetComponent<Camera>().enabled = false;
    }
}
