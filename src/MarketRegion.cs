/// <summary>
/// Global is 0 and the default, Iran is 1 and CafeBazaar is 2.
/// </summary>
public enum MarketRegion
{
    Global, Iran, CafeBazaar
}
