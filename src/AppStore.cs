/*
 * Groups one store's build, server, product and in-app billing settings as public fields, with no
 * methods of its own.
 */
using UnityEngine;

/// <summary>
/// Serializable lets Unity save these fields and show them in the Inspector when an AppStore is a
/// field of a serialized object.
/// </summary>
[System.Serializable]
public class AppStore
{
    public string StoreName;
    public EnumStores EnumStore;
    public EnumLangs DefaultEnumLang;
    public MarketRegion Region;

    /// <summary>
    /// Header only draws a label in the Inspector and does not change stored data.
    /// </summary>
    [Header("Server -----------------------")]
    public string ProjectName;
    public string PortNo;
    public string IpAddress;
    public string Website;

    public string ProductName;
    public string CompanyName;
    public string PackageName;
    public bool ShowUnityLogo;
    public string PrivacyPolicyURL;

    [Header("IAB --------------------------")]
    public string RSAKey;
    public string IABIntent;
    public string IABPackage;

    public GameObject[] ShowOnlyObjects;
}
