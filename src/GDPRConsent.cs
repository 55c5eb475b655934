// Stored as the "gdpr_consent" analytics tag: WidgetPrivacyPolicy sets 1 on accept and 0 on decline.
public enum GDPRConsent
{
    accepted = 1
}
