// Stand-in for the OneSignal push SDK: keeps tags, hands out a stable player id (kept in PlayerPrefs) a second after
// it is asked for, and records the notifications posted.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class OSNotification { }

public class OSNotificationOpenedResult { }

public class OneSignal
{
    public enum OSInFocusDisplayOption { None }

    public delegate void IdsAvailableCallback(string playerID, string pushToken);
    public delegate void NotificationReceived(OSNotification notification);
    public delegate void NotificationOpened(OSNotificationOpenedResult result);
    public delegate void OnPostNotificationSuccess(Dictionary<string, object> response);
    public delegate void OnPostNotificationFailure(Dictionary<string, object> response);

    public class UnityBuilder
    {
        public UnityBuilder HandleNotificationReceived(NotificationReceived inNotificationReceivedDelegate) => this;
        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate) => this;
        public void EndInit() => Debug.Log("OneSignal: initialized");
    }

    public static readonly Dictionary<string, string> Tags = new Dictionary<string, string>();
    public static readonly List<Dictionary<string, object>> PostedNotifications = new List<Dictionary<string, object>>();
    public static OSInFocusDisplayOption inFocusDisplayType { get; set; }

    public static UnityBuilder StartInit(string appID)
    {
        Debug.Log("OneSignal: app " + appID);
        return new UnityBuilder();
    }

    public static void SendTag(string tagName, string tagValue)
    {
        Tags[tagName] = tagValue;
        Debug.Log("OneSignal: tag " + tagName + " = " + tagValue);
    }

    // The real SDK answers after registering with its service; the game's handler needs the client made in
    // GameManager.Start, so the id comes from the frame loop a second later.
    public static void IdsAvailable(IdsAvailableCallback inIdsAvailableDelegate)
    {
        var go = new GameObject("OneSignal");
        UnityEngine.Object.DontDestroyOnLoad(go);
        go.AddComponent<Later>().Set(1f, () => inIdsAvailableDelegate(PlayerId(), ""));
    }

    static string PlayerId()
    {
        if (!PlayerPrefs.HasKey("onesignal_player_id"))
        {
            PlayerPrefs.SetString("onesignal_player_id", Guid.NewGuid().ToString());
            PlayerPrefs.Save();
        }
        return PlayerPrefs.GetString("onesignal_player_id");
    }

    public static void PostNotification(Dictionary<string, object> data, OnPostNotificationSuccess inOnPostNotificationSuccess,
        OnPostNotificationFailure inOnPostNotificationFailure)
    {
        PostedNotifications.Add(data);
        Debug.Log("OneSignal: notification posted " + JsonConvert.SerializeObject(data));
        inOnPostNotificationSuccess?.Invoke(new Dictionary<string, object> { { "id", Guid.NewGuid().ToString() } });
    }

    public static void ClearOneSignalNotifications() => Debug.Log("OneSignal: notifications cleared");

    // Runs an action once, from the frame loop, after some real seconds, then removes its object.
    class Later : MonoBehaviour
    {
        float at;
        Action action;

        public void Set(float seconds, Action action)
        {
            at = Time.realtimeSinceStartup + seconds;
            this.action = action;
        }

        void Update()
        {
            if (action == null || Time.realtimeSinceStartup < at) return;
            var a = action;
            action = null;
            Destroy(gameObject);
            a();
        }
    }
}
