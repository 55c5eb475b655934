/*
 * Keeps a dictionary of named analytics values and sends each change to Firebase Analytics, and
 * also to OneSignal as a tag for names listed in CommonDB.OneSignalTags. After every SetTag the
 * whole dictionary is saved encrypted in PlayerPrefs. Initialize reloads that saved copy, so it
 * has to run before any tag is set, or the next save overwrites the earlier values. AddTag and
 * ToggleTag read the current value through GetTag and write the result back through SetTag.
 * TagBuyItem only logs a purchase event and touches neither the dictionary nor PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using Firebase.Analytics;
using Newtonsoft.Json;
using UnityEngine;

public class ZenrilorAnalytics : MonoBehaviour
{
    public static void Initialize()
    {
        // Newtonsoft gives whole numbers back as long and decimals as double inside an object
        // dictionary, which GetTag<T> and AddTag handle by parsing ToString text instead of
        // casting.
        if (PlayerPrefs.HasKey("ZenrilorAnalytics"))
            AnalyticsDic = JsonConvert.DeserializeObject<Dictionary<string, object>>(Cipher.Decrypt(PlayerPrefs.GetString("ZenrilorAnalytics")));
    }


    public static void TagBuyItem(float price, string ItemName)
    {
        // In the Iran store region, prices are scaled by 0.001 before they are logged, so 50000
        // logs as 50; the currency is always reported as usd.
        float tomanPrice = 1f;

        if (GameDic.Store != null && GameDic.Store.Region == MarketRegion.Iran)
            tomanPrice = 0.001f;

        FirebaseAnalytics.LogEvent(
          FirebaseAnalytics.EventEcommercePurchase,
          new Parameter(FirebaseAnalytics.ParameterCurrency, "usd"),
          new Parameter(FirebaseAnalytics.ParameterValue, price * tomanPrice),
          new Parameter(FirebaseAnalytics.ParameterOrigin, ItemName)
        );
    }

    public static Dictionary<string, object> AnalyticsDic = new Dictionary<string, object>();

    public static void SetTag(string tag, object value)
    {
        try
        {
            // Only exact types match, so a double or long value falls through to the final throw;
            // a bool is stored and sent as 1 or 0.
            if (value.GetType() == typeof(bool))
            {
                int boolToint = (bool)value == true ? 1 : 0;
                AnalyticsDic[tag] = boolToint;

                try
                {
                    // Each send has its own try, so a Firebase failure still lets the OneSignal
                    // tag go out.
                    FirebaseAnalytics.LogEvent(tag, tag, boolToint);
                }
                catch (Exception)
                {
                    Debug.LogError("PCH## Unable to Firebase LogEvent" + tag);
                }
                try
                {
                    if (IsOneSignalTag(tag))
                        OneSignal.SendTag(tag, boolToint.ToString());
                }
                catch (Exception)
                {
                    Debug.LogError("PCH## Unable to OneSignal SendTag" + tag);
                }
            }
            else if (value.GetType() == typeof(int) || value.GetType() == typeof(SafeInt))
            {
                // SafeInt is read through its ToString text, so the stored value is a plain int.
                int intValue = int.Parse(value.ToString());
                AnalyticsDic[tag] = intValue;

                try
                {
                    FirebaseAnalytics.LogEvent(tag, tag, intValue);
                }
                catch (Exception)
                {
                    Debug.LogError("PCH## Unable to Firebase LogEvent" + tag);
                }
                try
                {
                    if (IsOneSignalTag(tag))
                        OneSignal.SendTag(tag, intValue.ToString());
                }
                catch (Exception)
                {
                    Debug.LogError("PCH## Unable to OneSignal SendTag" + tag);
                }
            }
            else if (value.GetType() == typeof(float) || value.GetType() == typeof(SafeFloat))
            {
                float floatValue = float.Parse(value.ToString());
                AnalyticsDic[tag] = floatValue;

                try
                {
                    FirebaseAnalytics.LogEvent(tag, tag, floatValue);
                }
                catch (Exception)
                {
                    Debug.LogError("PCH## Unable to Firebase LogEvent" + tag);
                }
                try
                {
                    if (IsOneSignalTag(tag))
                        OneSignal.SendTag(tag, floatValue.ToString());
                }
                catch (Exception)
                {
                    Debug.LogError("PCH## Unable to OneSignal SendTag" + tag);
                }
            }
            else if (value.GetType() == typeof(string))
            {
                string strValue = value.ToString();
                AnalyticsDic[tag] = strValue;

                try
                {
                    FirebaseAnalytics.LogEvent(tag, tag, strValue);
                }
                catch (Exception)
                {
                    Debug.LogError("PCH## Unable to Firebase LogEvent" + tag);
                }
                try
                {
                    if (IsOneSignalTag(tag))
                        OneSignal.SendTag(tag, strValue);
                }
                catch (Exception)
                {
                    Debug.LogError("PCH## Unable to OneSignal SendTag" + tag);
                }
            }
            else
                throw new Exception("SetTag : Unknown Tag Type : " + value.GetType().ToString());
        }
        catch (Exception p)
        {
            // A null value also ends up here, because value.GetType() throws; in either case the
            // dictionary is still saved below.
            Debug.LogError(p.Message);
        }

        // The whole dictionary is written even when the type check failed, so after the call the
        // stored copy matches AnalyticsDic.
        PlayerPrefs.SetString("ZenrilorAnalytics", Cipher.Encrypt(JsonConvert.SerializeObject(AnalyticsDic)));

        // Outside DefaultDebug an unencrypted copy is kept as well, which can be read for
        // debugging.
        if (GameManager.Me != null && GameManager.Me.DebugMode != DebugMODE.DefaultDebug)
            PlayerPrefs.SetString("ZenrilorAnalytics-Decipher", JsonConvert.SerializeObject(AnalyticsDic));

        ZenrilorDebug.Log(string.Format("SetTag: {0}={1}", tag, value), DebugMODE.ExtendedDebug);
    }

    private static object GetTag(string tag, object defValue)
    {
        try
        {
            // A missing key makes the indexer throw KeyNotFoundException, which is logged at
            // ExtendedDebug level and replaced by defValue.
            return AnalyticsDic[tag];
        }
        catch (Exception e)
        {
            ZenrilorDebug.Log("Tag " + tag + ": " + e.Message + " Default Value will be used Instead", DebugMODE.ExtendedDebug);
        }
        return defValue;
    }

    public static T GetTag<T>(string tag, object defValue) where T : struct
    {
        var value = GetTag(tag, defValue);

        ZenrilorDebug.Log(string.Format("GetTag: {0}={1}", tag, value), DebugMODE.ExtendedDebug);

        // Conversion goes through text or Convert, so a long loaded by Initialize still yields an
        // int and a stored 1 or 0 yields true or false. Text that doesn't parse throws to the
        // caller, and other struct types return default(T).
        if (typeof(T) == typeof(int))
            return (T)(object)int.Parse(value.ToString());
        if (typeof(T) == typeof(float))
            return (T)(object)float.Parse(value.ToString());
        if (typeof(T) == typeof(bool))
            return (T)(object)Convert.ToBoolean(value);
        if (typeof(T) == typeof(string))
            return (T)(object)value.ToString();

        return default(T);
    }

    public static void AddTag(string tag, object addValue)
    {
        try
        {
            if (addValue.GetType() == typeof(int) || addValue.GetType() == typeof(SafeInt))
            {
                // A missing tag counts as 0, so adding 2 to a stored 3 saves 5. If the stored
                // value is a decimal, int.Parse throws and the tag stays unchanged.
                int tagIntValue = int.Parse(GetTag(tag, 0).ToString());
                SetTag(tag, tagIntValue + int.Parse(addValue.ToString()));
            }
            else if (addValue.GetType() == typeof(float) || addValue.GetType() == typeof(SafeFloat))
            {
                float tagfloatValue = float.Parse(GetTag(tag, 0).ToString());
                SetTag(tag, tagfloatValue + float.Parse(addValue.ToString()));
            }
            else
                throw new Exception("Can not Add Tag Type : " + addValue.GetType().ToString());
        }
        catch (Exception e)
        {
            ZenrilorDebug.Log(e.Message);
        }
    }

    public static void ToggleTag(string tag)
    {
        try
        {
            // A missing tag counts as false, so the first toggle stores true, which is saved as 1.
            Boolean tagboolValue = Convert.ToBoolean(GetTag(tag, false));
            SetTag(tag, !tagboolValue);
        }
        catch (Exception e)
        {
            ZenrilorDebug.Log(e.Message);
        }
    }
    private static bool IsOneSignalTag(string tag)
    {
        // Exact, case-sensitive match against the configured list.
        foreach (var oneSignalTag in CommonDB.OneSignalTags)
        {
            if(oneSignalTag==tag)
                return true;
        }
        return false;
    }
}
