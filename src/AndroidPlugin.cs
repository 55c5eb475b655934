/*
 * Bridges C# calls to a Java activity class for dialogs, store pages, social links, permissions,
 * in-app purchase setup and app-install checks. Awake keeps a single instance alive across scenes
 * and caches the Java class and its static ctx object. Most calls go through CallPluginFunc, which
 * does nothing when that object is missing and shows exceptions as a toast. Requests that answer
 * later store one pending callback in a static field. The Java side replies by calling
 * onPermissionFinished or onAppCheckedInstall with "True" or "False" text.
 */
using System;
using UnityEngine;

public class AndroidPlugin : MonoBehaviour
{

    public static AndroidJavaObject StaticClass;
    public static AndroidJavaObject MainActivity;
    private static Action<bool> AdPermissionCallBack;
    private static Action<bool> CheckAppInstalledCallBack;

    /// <summary>
    /// Instance set by the first Awake. CheckInstalledProgram passes its game object name so the
    /// reply can find it.
    /// </summary>
    public static AndroidPlugin Me;

    public enum AndroidPermission
    {
        ACCESS_COARSE_LOCATION,
        ACCESS_FINE_LOCATION,
        ADD_VOICEMAIL,
        BODY_SENSORS,
        CALL_PHONE,
        CAMERA,
        GET_ACCOUNTS,
        PROCESS_OUTGOING_CALLS,
        READ_CALENDAR,
        READ_CALL_LOG,
        READ_CONTACTS,
        READ_EXTERNAL_STORAGE,
        READ_PHONE_STATE,
        READ_SMS,
        RECEIVE_MMS,
        RECEIVE_SMS,
        RECEIVE_WAP_PUSH,
        RECORD_AUDIO,
        SEND_SMS,
        USE_SIP,
        WRITE_CALENDAR,
        WRITE_CALL_LOG,
        WRITE_CONTACTS,
        WRITE_EXTERNAL_STORAGE
    }

    void Awake()
    {
        // Later instances remove only this component, not their game object, so the first instance
        // stays the only receiver.
        if (Me != null)
        {
            Destroy(this);
            return;
        }

        Me = this;
        DontDestroyOnLoad(this.gameObject);
        StaticClass = new AndroidJavaClass("com.parsisgames.plugin.MainActivity");
        // Read from a Java static field. If it is null, CallPluginFunc, Log and LogError silently
        // do nothing.
        MainActivity = StaticClass.GetStatic<AndroidJavaObject>("ctx");
    }


    public static void ShowExitMessage(string title, string content)
    {
        CallPluginFunc("showExitMessage", title, content, GameDic.tr(Dic.sys_ok));
    }

    public static void ShowForceUpgradeMessage(string title, string content)
    {
        CallPluginFunc("showUpgradeMessage", CommonDB.BundleID, title, content, GameDic.tr(Dic.sys_ok), GameDic.Store.EnumStore.ToString());
    }

    public static void ShowOptionalUpgradeMessage(string title, string content)
    {
        CallPluginFunc("showOptionalUpgradeMessage", CommonDB.BundleID, title, content, GameDic.tr(Dic.sys_upgrade), GameDic.tr(Dic.sys_continue), GameDic.Store.EnumStore.ToString());
    }



    public static void CheckInstalledProgram(string bundleId, Action<bool> callBack)
    {
        // Only one check can be pending, and a new call replaces any earlier callback.
        CheckAppInstalledCallBack = callBack;
        CallPluginFunc("isAppAvailable", Me.gameObject.name, bundleId);
    }

    public static void InviteFriends(string content)
    {
        CallPluginFunc("inviteFriend", content);
    }

    public static void ShowTelegramChannel()
    {
        CallPluginFunc("showTelegramChannel", CommonDB.TelegramChannelID);
    }

    public static void ShowInstagramChannel()
    {
        CallPluginFunc("showInstagramChannel", CommonDB.InstagramID);
    }

    public static void ShowApp(string bundleID)
    {
        CallPluginFunc("showApp", bundleID, GameDic.Store.EnumStore.ToString());
        // Dots are removed from the tag, for example "com.a.b" gives "Show_APP_comab".
        ZenrilorAnalytics.AddTag("Show_APP_" + bundleID.Replace(".", ""), 1);
    }

    public static void ShowSupport()
    {
        // Reuses the Telegram channel call with the support ID.
        CallPluginFunc("showTelegramChannel", CommonDB.TelegramSupportID);
    }

    public static void RateUs()
    {
        CallPluginFunc("rateUsOnStore", CommonDB.BundleID, GameDic.Store.EnumStore.ToString());
    }

    public static void OurGames()
    {
        // Stores other than these three do nothing.
        if (GameDic.Store.EnumStore == EnumStores.CafeBazaar)
            CallPluginFunc("ourGames", "valvilin", "CafeBazaar");
        else if (GameDic.Store.EnumStore == EnumStores.GooglePlay)
            Application.OpenURL("https://play.google.com/store/apps/dev?id=YOUR_GOOGLE_PLAY_DEVELOPER_ID");
        else if (GameDic.Store.EnumStore ==  EnumStores.Myket)
            CallPluginFunc("ourGames", CommonDB.BundleID, "Myket");
    }

    public static string GetKeyValue(string key)
    {
        return StaticClass.CallStatic<string>("getKeyValue", key);
    }

    public static bool IsPermitted(AndroidPermission permission)
    {
        return StaticClass.CallStatic<bool>("hasPermission", GetPermittionStr(permission));
    }

    public static void RequestPermission(AndroidPermission permission, Action<bool> callBack)
    {
        // Answers at once when the permission is already granted, with no Java round trip.
        if (IsPermitted(permission))
        {
            callBack(true);
            return;
        }
        AdPermissionCallBack = callBack;
        // Calls the class directly instead of going through CallPluginFunc, so exceptions here are
        // not caught.
        StaticClass.CallStatic("requestPermission", GetPermittionStr(permission));
    }

    public static void InitIAP(string RSAKey, string intent, string package, string bundleId, string shopItemSKUs)
    {
        CallPluginFunc("InitIAP", RSAKey, intent, package, bundleId, shopItemSKUs);
    }

    /// <summary>
    /// The arguments are passed in order to the Java method named functionName on the cached ctx
    /// object.
    /// </summary>
    public static void CallPluginFunc(string functionName, params object[] args)
    {
        try
        {
            if (MainActivity != null)
                MainActivity.Call(functionName, args);
        }
        catch (Exception ex)
        {
            Log(ex.Message);
        }
    }

    public static void Log(string message)
    {
        if (MainActivity != null)
            MainActivity.Call("showToast", message, 0);
    }

    public static void LogError(string message)
    {
        if (MainActivity != null)
            MainActivity.Call("showToast", message, 0);
    }

    /// <summary>
    /// Logs text sent back from the Java side.
    /// </summary>
    public void MessageRecieved(string message)
    {
        ZenrilorDebug.Log("Message Recieved :\n" + message);
    }

    private static string GetPermittionStr(AndroidPermission permittion)
    {
        // Example: CAMERA gives "android.permission.CAMERA".
        return "android.permission." + permittion.ToString();
    }

    private void onPermissionFinished(string approved)
    {
        if (AdPermissionCallBack != null)
        {
            // The field is cleared before invoking, so the callback can start a new permission
            // request without losing it.
            Action<bool> callBack = AdPermissionCallBack;
            AdPermissionCallBack = null;
            // bool.Parse accepts only "True" or "False" (in any case) and throws on other text.
            callBack(bool.Parse(approved));
        }
    }
    private void onAppCheckedInstall(string approved)
    {
        ZenrilorDebug.Log(approved);
        if (CheckAppInstalledCallBack != null)
        {
            CheckAppInstalledCallBack(bool.Parse(approved));
            CheckAppInstalledCallBack = null;
        }
    }
}
