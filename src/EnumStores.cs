// Names are sent to the Android plugin and to analytics.
public enum EnumStores
{
    CafeBazaar, GooglePlay, Myket
}
