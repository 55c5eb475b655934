// Names are parsed from PlayerPrefs and name the files Dic{lang}.txt.
public enum EnumLangs
{
    en, Fa, ar, ps
}
