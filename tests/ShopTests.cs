/*
 * Checks the rewarded and paid parts of the economy: energy refills, the daily reward, the wheel
 * of fortune, the shop and billing, ad videos and interstitials, the install prize and the rate
 * prompt. Tests seed a player's data with GameRun.SetClient and drive the game through
 * GameRun.Home or Play. They then compare the printed screens with the server's saved account and
 * its per-network count of finished ads. Gold figures trace back to the 5,000 a new account starts
 * with, plus the 200 daily reward paid on its next start.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Energy refill (J14), daily reward (J15), wheel of fortune (J16), shop and billing (J17), rewarded
// video and interstitial ads (J18, J19), our games (J26) and rate us (J27).
public class ShopTests
{

    /// <summary>
    /// Returns the log from the first echo of the command onward; a command given twice is matched
    /// at its first use.
    /// </summary>
    static string After(string output, string command) => output.Substring(output.IndexOf("> " + command));

    /// <summary>
    /// Current Unix time in seconds, the unit in which energy_time and reward_finish are compared.
    /// </summary>
    static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    // The ad_finished reports the server has counted for a network.
    static int AdsFinished(string network)
    {
        // A missing ads object or network entry counts as 0, so a network with no reports yet can
        // still be compared.
        return (int?)JObject.Parse(File.ReadAllText(Path.Combine(GameRun.ServerData, "accounts.json")))["ads"]?[network] ?? 0;
    }

    [Fact]
    public void EnergyRefillsByVideoAndForGold()
    {
        string data = GameRun.NewPlayer();
        // Setting energy_time 900 × 5 = 4,500 s back leaves the bar short of full, so the refill
        // panel has something to fill.
        GameRun.SetClient(data, "energy_time", Now - 900 * 5);
        int ads = AdsFinished("None");
        // Outside the Iran-region store, this video button plays the default network's video, and
        // the server counts it under None.
        string video = GameRun.Home(data, "tap GUITop/btnEnergy", "wait 1", "screen", "tap WidgetFillEnergy/btnTapsell", "wait 7", "screen",
            "tap GUITop/btnEnergy", "wait 1", "screen");
        var s = GameRun.Screens(video);
        Assert.Contains("lblEnergyRemainingTime:", s[0]);
        Assert.Contains("[WidgetFillEnergy]\n  lblSpendAmount: 500", s[0].Replace("\r", ""));
        Assert.Contains("UnityAds: show rewardedVideo: Finished", video);
        Assert.DoesNotContain("lblEnergyRemainingTime:", s[1]);
        Assert.Contains("lblGold: 5,200", s[1]);
        Assert.DoesNotContain("[WidgetFillEnergy]", s[2]);
        Assert.True(AdsFinished("None") > ads);
        // After the refill, energy_time sits about 7,200 s back, 2,700 s further than seeded; the
        // window allows 60 s of run time.
        Assert.InRange((int)GameRun.Account(data)["energy_time"], Now - 7200 - 60, Now - 7200 + 5);

        GameRun.SetClient(data, "energy_time", Now - 900 * 5);
        // The third start has only the gift code popup to close.
        var gold = GameRun.Screens(GameRun.Play(data, "wait 8", "back", "wait 1", "tap GUITop/btnEnergy", "wait 1", "tap WidgetFillEnergy/btnChargeAll", "wait 2", "screen"));
        Assert.DoesNotContain("lblEnergyRemainingTime:", gold[0]);
        // Charging all costs the 500 shown on the panel: 5,200 − 500 = 4,700.
        Assert.Contains("lblGold: 4,700", gold[0]);
        var account = GameRun.Account(data);
        Assert.Equal(4700, (int)account["gold"]);
        Assert.InRange((int)account["energy_time"], Now - 7200 - 60, Now - 7200 + 5);

        // On an Iran store the video comes from the region's network, whose name the server records.
        GameRun.SetClient(data, "energy_time", Now - 900 * 5);
        int tapsell = AdsFinished("Tapsell");
        // With the Iran-region store flag, the same button plays the region network's video, which
        // the server counts under that network's name.
        string iran = GameRun.PlayWith(data, "--store CafeBazaar", null, "wait 8", "back", "wait 1", "tap GUITop/btnEnergy", "wait 1",
            "tap WidgetFillEnergy/btnTapsell", "wait 4", "screen");
        Assert.Contains("Tapsell: video shown to the end", iran);
        Assert.DoesNotContain("lblEnergyRemainingTime:", GameRun.Screens(iran)[0]);
        Assert.True(AdsFinished("Tapsell") > tapsell);
    }

    [Fact]
    public void RefillWithTooLittleGoldSaysSoAndKeepsTheGold()
    {
        string data = GameRun.NewPlayer();
        GameRun.SetClient(data, "energy_time", Now - 900 * 5);
        // 100 gold is below the 500 price; the account later reads 300 because the start still
        // pays the 200 daily reward.
        GameRun.SetClient(data, "gold", 100);
        string run = GameRun.Home(data, "tap GUITop/btnEnergy", "wait 1", "tap WidgetFillEnergy/btnChargeAll", "wait 0.5", "screen");
        string s = GameRun.Screens(run).Last();
        // The shortfall closes the refill panel with a notice and leaves the energy timer running.
        Assert.Contains("lblMainText: Not enough gold.", s);
        Assert.DoesNotContain("[WidgetFillEnergy]", s);
        Assert.Contains("lblEnergyRemainingTime:", s);
        Assert.Equal(300, (int)GameRun.Account(data)["gold"]);
    }

    [Fact]
    public void DailyRewardPaysOncePerIntervalAndPostsTheReminder()
    {
        string data = GameRun.NewPlayer();
        string first = GameRun.Play(data, "wait 8", "screen");
        // The first reward is 200 gold on day 1, the next one falls due 86,400 s later, and a
        // reminder notification is posted.
        Assert.Contains("[WidgetDailyReward]\n  lblRewardAmount: 200", first.Replace("\r", ""));
        Assert.Contains("lblGold: 5,200", first);
        Assert.Contains("OneSignal: notification posted {\"title\":{\"en\":\"Daily reward\"}", first);
        var account = GameRun.Account(data);
        Assert.Equal(5200, (int)account["gold"]);
        Assert.Equal(1, (int)account["reward_day"]);
        Assert.InRange((int)account["reward_finish"], Now + 86400 - 60, Now + 86400 + 5);

        string second = GameRun.Play(data, "wait 8", "screen");
        Assert.DoesNotContain("[WidgetDailyReward]", second);
        Assert.DoesNotContain("notification posted", second);
        // A second start within the day only shows the time left, just under 24 h, and pays and
        // posts nothing.
        Assert.Matches(@"lblDailyReward: 23:5\d:\d\d", second);
        Assert.Equal(5200, (int)GameRun.Account(data)["gold"]);
    }

    [Fact]
    public void WheelSpinsAfterAVideoPaysItsPrizeAndThenWaits()
    {
        string data = GameRun.NewPlayer();
        string run = GameRun.Home(data, "tap WidgetHome/btnSpecialPrize", "wait 1", "screen", "tap WidgetWheelOfFortune/BtnMain", "wait 1",
            "tap WidgetWheelOfFortune/BtnMain", "wait 12", "screen", "tap WidgetWheelOfFortune/BtnMain", "wait 1", "screen",
            "tap WidgetHome/btnSpecialPrize", "wait 1", "tap WidgetWheelOfFortune/BtnMain", "wait 1", "screen");
        var s = GameRun.Screens(run);
        // The wheel's first four segment values as printed; segment 3 reads 4.
        Assert.Contains("lblValue0: 100\n  lblValue1: 200\n  lblValue2: 250\n  lblValue3: 4", s[0].Replace("\r", ""));
        Assert.Contains("Firebase event vid_finish_SpinWheel", run);
        // The first spin stops on segment 3: four rounds of missile 5, the second slot's weapon.
        Assert.Contains("lblAmount: 1,000\n  lblAmount: 24", s[1].Replace("\r", ""));
        Assert.Contains("[WidgetWheelOfFortune]", s[1]);
        Assert.DoesNotContain("[WidgetWheelOfFortune]", s[2]);
        // Within the interval the wheel only says to come back: no video, no prize.
        Assert.Single(run.Split(new[] { "vid_req_SpinWheel=" }, StringSplitOptions.None).Skip(1));
        Assert.DoesNotContain("[WidgetWheelOfFortune]", s[3]);
        // The saved missile data starts with 1,000 in the first slot and holds 24 in the sixth
        // slot, counting the ';'-separated fields.
        Assert.StartsWith("A1000,U1;;;;;A24,U1;", (string)GameRun.Account(data)["missiles_data"]);
    }

    [Fact]
    public void ShopListsPacksAndAnUnpaidPurchaseCreditsNothing()
    {
        string data = GameRun.NewPlayer();
        // s[0] is the shop list, s[1] follows a gold pack purchase the store never completes, and
        // s[2] follows a pack bought from the special offer.
        string run = GameRun.Home(data, "tap GUITop/btnPlus", "wait 1", "screen", "tap WidgetShop/btnBuyGoldSmall", "wait 0.5", "screen", "wait 1",
            "tap WidgetHome/btnSpecialSuggest", "wait 1", "tap WidgetShop/btnBuyFighter1", "wait 1", "screen");
        var s = GameRun.Screens(run);
        Assert.Contains("lblGoldPrices0: $0.99", s[0]);
        Assert.Contains("lblGoldAmounts6: 160,000", s[0]);
        Assert.Contains("lblPackPrices0: $1.99", s[0]);
        Assert.Contains("lblPackPrices5: $99.99", s[0]);
        // The native purchase call names the product id, its kind and its index.
        Assert.Contains("Call launchPurchaseFlow(ac_g1_small, Gold,0)", run);
        Assert.Contains("lblMainText: Something went wrong. Try again.", s[1]);
        Assert.DoesNotContain("[WidgetShop]", s[1]);
        Assert.Contains("Call launchPurchaseFlow(ac_p1_fight, Pack,3)", run);
        Assert.Contains("lblGold: 5,200", s[2]);
        var account = GameRun.Account(data);
        Assert.Equal(5200, (int)account["gold"]);
        // With nothing paid, gold stays at 5,200 and no iap record exists.
        Assert.Null(account["iap"]);
    }

    [Fact]
    public void APaidPurchaseTheStoreReportsIsCreditedOnce()
    {
        string data = GameRun.NewPlayer();
        // What the phone's billing plugin writes when the store answers paid.
        string prefs = Path.Combine(data, "PlayerPrefs.json");
        var p = JObject.Parse(File.ReadAllText(prefs));
        // A pending item is written as kind,index;token, here gold pack 2 with a test token.
        p["iap_item"] = "Gold,2;test-token";
        File.WriteAllText(prefs, p.ToString());
        string run = GameRun.Play(data, "wait 8", "screen");
        // Gold pack 2 adds 6,000: 5,200 + 6,000 = 11,200.
        Assert.Contains("lblGold: 11,200", run);
        // Once credited, the pending item is removed from the prefs and its token is recorded on
        // the account.
        Assert.Null(JObject.Parse(File.ReadAllText(prefs))["iap_item"]);
        var account = GameRun.Account(data);
        Assert.Equal(11200, (int)account["gold"]);
        Assert.Equal("test-token", (string)account["iap"].Single()["token"]);

        // A later start finds no pending item, so the gold is not credited a second time.
        Assert.Contains("lblGold: 11,200", GameRun.Play(data, "wait 8", "screen"));
    }

    [Fact]
    public void OurGamesShowsTheGameAndPaysItsInstallPrizeOnce()
    {
        string data = GameRun.NewPlayer();
        string run = GameRun.Home(data, "tap WidgetHome/btnZenrilorGames", "wait 1", "screen", "tap WidgetOurGames/btnInstallPrize", "wait 1",
            "screen", "tap WidgetOurGames/btnInstallPrize", "wait 1", "screen", "tap WidgetHome/btnZenrilorGames", "wait 1", "screen");
        var s = GameRun.Screens(run);
        Assert.Contains("[WidgetOurGames]\n  lblPrize: +500\n  lblInstall: Install and get prize", s[0].Replace("\r", ""));
        Assert.True(File.Exists(Path.Combine(data, "skycourier.dat")));
        // Not installed yet: the store page opens and nothing is paid.
        Assert.Contains("Call showApp(com.example.skycourier, GooglePlay)", run);
        // The first tap pays nothing. The second pays the 500 prize (5,200 + 500 = 5,700) and
        // closes the panel, and the panel no longer offers the install when opened again.
        Assert.Contains("lblGold: 5,200", s[1]);
        Assert.Contains("lblGold: 5,700", s[2]);
        Assert.DoesNotContain("[WidgetOurGames]", s[2]);
        Assert.Contains("[WidgetOurGames]", s[3]);
        Assert.DoesNotContain("lblInstall", s[3]);
        Assert.Equal(5700, (int)GameRun.Account(data)["gold"]);
    }

    [Fact]
    public void ThirdMissionBackToTheHangarShowsAnInterstitialAndTheThirdSessionAsksToRate()
    {
        string data = GameRun.NewPlayer();
        // The second start is played on its own, so that the run tested below is the third start.
        GameRun.Play(data, "wait 8");
        // Exiting through the pause menu ends a mission early, and its end panel is up after the
        // 10 s wait.
        string[] exit = { "back", "wait 1", "tap WidgetPause/btnExit", "wait 10" };
        // The third start: only the gift code popup to close.
        string run = GameRun.Play(data, new[] { "wait 8", "back", "wait 1", "tap WidgetHome/btnPrivacyPolicy", "wait 1", "tap WidgetPrivacyPolicy/btnAccept", "wait 1",
            "tap WidgetHome/btnStartMissionOrBuyFighter", "wait 1", "tap operationButtons1/BtnMain", "wait 1.5",
            "tap WidgetEndlessInfo/btnStartMission", "wait 13" }.Concat(exit)
            .Concat(new[] { "tap WidgetStrikeEnded/btnPlayAgain", "wait 10" }).Concat(exit)
            .Concat(new[] { "tap WidgetStrikeEnded/btnPlayAgain", "wait 10" }).Concat(exit)
            .Concat(new[] { "tap WidgetStrikeEnded/btnToHangar", "wait 8", "screen", "tap WidgetRateUs/btnRate", "wait 1", "screen" }).ToArray());
        // Playing again twice makes three missions in one session; returning to the hangar after
        // the third shows the interstitial, then the rate prompt that is answered with Rate.
        var s = GameRun.Screens(run);
        // The slice starts at the hangar tap, so the interstitial must come after it.
        Assert.Contains("AdMob: interstitial shown and closed", After(run, "tap WidgetStrikeEnded/btnToHangar"));
        Assert.Contains("[WidgetRateUs]\n  lblLikegame: Do you like Air Combat? Please rate us.", s[0].Replace("\r", ""));
        Assert.Contains("Call rateUsOnStore(com.example.aircombat, GooglePlay)", run);
        Assert.DoesNotContain("[WidgetRateUs]", s[1]);
    }
}
