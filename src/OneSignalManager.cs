/*
 * Starts the OneSignal push service when this component starts, then waits for the device's player
 * ID, clears shown notifications, stores the ID on the game client and reports the changed
 * notif_id field through PacketManager.ClientUpdate. PostDelayedMessage is a static helper that
 * schedules a push to one player ID after a delay, with its request body built as nested
 * dictionaries. Each entry point catches its own exceptions and logs them with a PCH## prefix
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OneSignalManager : MonoBehaviour
{
    private void Start()
    {
        try
        {
            OneSignal.StartInit(CommonDB.OneSignalId)
                .HandleNotificationOpened(HandleNotificationOpened)
                .HandleNotificationReceived(HandleNotificationRecieved)
                .EndInit();

            // None stops OneSignal from showing its own alert for notices that arrive while the
            // app is in the foreground.
            OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.None;

            // HandleUserId receives the player ID through this callback.
            OneSignal.IdsAvailable(HandleUserId);
        }
        catch (Exception e)
        {
            Debug.LogError("PCH## Unable to Start OneSignal : " + e.Message);
        }
    }

    internal static void PostDelayedMessage(string userId, string title, string content, int delaySecs)
    {
        try
        {
            // With no player ID there is no one to target, so nothing is sent.
            if (string.IsNullOrEmpty(userId))
                return;

            // Title and contents carry only an English entry, and include_player_ids limits
            // delivery to the one given player.
            var notification = new Dictionary<string, object>
            {
                { "title", new Dictionary<string, string>() { { "en", title } } },
                { "contents", new Dictionary<string, string>() { { "en", content } } },
                { "include_player_ids", new List<string>() { userId } }
            };

            // The send time is delaySecs from now, in UTC, as RFC 1123 text (the same in every
            // culture, with its GMT marker). For example, 3600 schedules the notice one hour ahead.
            notification["send_after"] = DateTime.Now.ToUniversalTime().AddSeconds(delaySecs).ToString("R");

            OneSignal.PostNotification(notification,
                (responseSuccess) =>
                {
                    return;
                },
                (responseFailure) =>
                {
                    return;
                });
        }
        catch (Exception e)
        {
            Debug.LogError("PCH## Unable to PostDelayedMessage : " + e.Message);
        }
    }

    private static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
    }

    private static void HandleNotificationRecieved(OSNotification notification)
    {
    }

    private static void HandleUserId(string playerID, string pushToken)
    {
        try
        {
            OneSignal.ClearOneSignalNotifications();

            // The field is set before ClientUpdate, which is given the field's name through nameof
            // so the update refers to notif_id.
            GameManager.Client.notif_id = playerID;

            PacketManager.ClientUpdate(nameof(GameClient.notif_id));

            ZenrilorDebug.Log("Player Id is: " + playerID);
        }
        catch (Exception e)
        {
            Debug.LogError("PCH## Unable to HandleUserId : " + e.Message);
        }
    }
}
