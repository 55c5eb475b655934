// Names are used in analytics tags.
public enum ADReason
{
    SpinWheel, Energy, Interstitial
}
