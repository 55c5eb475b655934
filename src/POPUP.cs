/// <summary>
/// None is 0 and the default, and the 23 others follow in order, so inserting a member renumbers
/// every member after it.
/// </summary>
public enum POPUP
{
    None,
    Shop, Spinwheel, PrivacyPolicy, DailyRewardPopup, GiftCodePopup, GiftCode, InviteCode, ChangeName,
    RankUp, RateUs, Exit, PauseMenu, Pause_BuyAmmo, Pause_Setting, BuyAmmo, UnlockSooner, FillEnergy,
    Operations, FighterNeeded, OnlineSearch, EndlessInfo, OurGames, Ranking
}
