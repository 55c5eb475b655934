// No sub-section: GUIManager.GoToSubSection(None) just closes them all.
public enum SUBSECTION
{
    None
}
