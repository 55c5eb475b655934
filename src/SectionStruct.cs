using UnityEngine;

/// <summary>
/// Serializable so Unity can store and edit these entries inline.
/// </summary>
[System.Serializable]
public class SectionStruct
{
    public string Name = "";
    public SECTION Section;
    public MenuWidget SectionWidget;
    /// <summary>
    /// when pressing back go to this section.
    /// </summary>
    public SECTION BackSection;
}
