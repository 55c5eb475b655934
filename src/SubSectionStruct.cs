/*
 * Serializable pairing of a name, a subsection value and its menu widget.
 */
using UnityEngine;

[System.Serializable]
public class SubSectionStruct
{
    public string Name = "";
    public SUBSECTION SubSection;
    public MenuWidget SubSectionWidget;
}
