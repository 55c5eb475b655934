/*
 * Buys, equips and spends in the hangar through scripted runs given to GameRun.Home. It then
 * checks the printed screens and the stored account fields gold, fighters_data, missiles_data, the
 * missile slots and energy_time. Screens are indexed by the order of the screen commands in each
 * script. Each test uses its own new player folder, so gold and ammo figures start from the same
 * new account.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Hangar economy: buy a fighter (J08), start a sortie (J09), missile loadout with early unlock
// (J10, J12) and ammo (J13).
public class EconomyTests
{

    [Fact]
    public void BuyingAFighterOwnsItAndWantsItsPredecessorAndTheGold()
    {
        string data = GameRun.NewPlayer();
        // Two taps on next reach the fighter after the Hawk, which is refused while the Hawk is
        // not owned. One tap back opens the Hawk's buy popup, and after leaving it the third
        // fighter is tried again and refused for gold.
        var s = GameRun.Screens(GameRun.Home(data,
            "tap WidgetHome/btnNextFighter", "tap WidgetHome/btnNextFighter", "tap WidgetHome/btnStartMissionOrBuyFighter", "wait 0.3", "screen",
            "tap WidgetHome/btnPrevFighter", "tap WidgetHome/btnStartMissionOrBuyFighter", "wait 2", "screen", "back", "wait 1",
            "tap WidgetHome/btnNextFighter", "tap WidgetHome/btnStartMissionOrBuyFighter", "wait 0.3", "screen"));
        Assert.Contains("lblMainText: Buy the Hawk first.", s[0]);
        Assert.Contains("[WidgetBuyFighter]\n  lblMainText: Hawk", s[1].Replace("\r", ""));
        // 2,200 gold is left once the Hawk is owned, too little for the next fighter, so the shop
        // or the wheel of fortune is offered instead.
        Assert.Contains("lblGold: 2,200", s[2]);
        Assert.Contains("lblMainText: Not enough gold.", s[2]);
        Assert.True(s[2].Contains("[WidgetShop]") || s[2].Contains("[WidgetWheelOfFortune]"));
        var account = GameRun.Account(data);
        // fighters_data holds one entry per fighter, split by semicolons: the first two now read
        // L1 and the third stays empty.
        Assert.StartsWith("L1;L1;;", (string)account["fighters_data"]);
        Assert.Equal(2200, (int)account["gold"]);
    }

    [Fact]
    public void StartingASortieSpendsEnergyFromTheOperationsPopup()
    {
        string data = GameRun.NewPlayer();
        var s = GameRun.Screens(GameRun.Home(data,
            "tap WidgetHome/btnStartMissionOrBuyFighter", "wait 1", "screen",
            "tap WidgetOperations/operationButtons4/BtnMain", "wait 0.5", "screen", "back", "wait 1",
            "tap WidgetOperations/operationButtons1/BtnMain", "wait 1", "tap WidgetEndlessInfo/btnStartMission", "wait 3", "screen"));
        Assert.Contains("[WidgetOperations]", s[0]);
        Assert.Contains("lblOperationName: Naval Strike", s[0]);
        // Operation 4 is refused for a new player who lacks the Hawk; operation 1 leads through
        // the endless info popup to the strike start.
        Assert.Contains("lblFighterNeeded: You need the Hawk or a better fighter for this mode.", s[1]);
        Assert.Contains("[WidgetStrikeBegin]", s[2]);
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // Starting the sortie leaves energy_time, in Unix seconds, at or before now and no more
        // than two hours back.
        Assert.InRange((int)GameRun.Account(data)["energy_time"], now - 7200, now);
    }

    [Fact]
    public void WithNoEnergyTheStartButtonOffersTheRefill()
    {
        string data = GameRun.NewPlayer();
        // An energy_time one hour ahead of now counts as no energy, so the start button opens the
        // refill popup in place of the operations list.
        GameRun.SetClient(data, "energy_time", DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600);
        string s = GameRun.Screens(GameRun.Home(data, "tap WidgetHome/btnStartMissionOrBuyFighter", "wait 0.5", "screen"))[0];
        Assert.Contains("[WidgetFillEnergy]", s);
        Assert.DoesNotContain("[WidgetOperations]", s);
    }

    [Fact]
    public void EquippingAWeaponInEachSlotUnlocksItEarlyAndSavesIt()
    {
        string data = GameRun.NewPlayer();
        // For each slot n, the nth list item is equipped, which first asks for the early unlock;
        // once unlocked it is equipped again and the list is closed. Only the first pass adds a
        // screen command, the others an empty step, so s[0] is slot 1's unlock popup and s[1] the
        // final home screen.
        var steps = new[] { "1", "2", "3" }.SelectMany(n => new[] { "tap WidgetHome/btnMissileSlot" + n, "wait 1", "tap SampleScrollItem(Clone)#" + n + "/btnEquipt", "wait 0.5",
            n == "1" ? "screen" : "", "tap WidgetUnlockSooner/btnUnlock", "wait 0.5", "tap SampleScrollItem(Clone)#" + n + "/btnEquipt", "wait 0.5", "back", "wait 1" });
        var s = GameRun.Screens(GameRun.Home(data, steps.Concat(new[] { "screen" }).ToArray()));
        Assert.Contains("[WidgetUnlockSooner]", s[0]);
        Assert.Contains("lblSpendAmount: 500", s[0]);
        Assert.Contains("lblMain: Reach 50 trophies (Bronze league) to unlock.", s[0]);
        Assert.Contains("lblGold: 200", s[1]);
        // The three newly equipped weapons come with no rounds, so three lblAmount rows read 0.
        Assert.Equal(3, s[1].Split('\n').Count(l => l.Trim() == "lblAmount: 0"));
        var account = GameRun.Account(data);
        // Items 1, 2 and 3 of slots 1, 2 and 3 turn out to be weapons 1, 7 and 13, so each slot's
        // list differs.
        Assert.Equal(new[] { 1, 7, 13 }, new[] { "missile_slot_1", "missile_slot_2", "missile_slot_3" }.Select(k => (int)account[k]));
        var missiles = ((string)account["missiles_data"]).Split(';');
        // Their missiles_data entries, indexed by weapon id, read A0,U1, matching the empty rounds
        // on screen.
        Assert.All(new[] { 1, 7, 13 }, id => Assert.Equal("A0,U1", missiles[id]));
        Assert.Equal(200, (int)account["gold"]);
    }

    [Fact]
    public void BuyingAmmoInTheHangarAddsRoundsForGold()
    {
        string data = GameRun.NewPlayer();
        var s = GameRun.Screens(GameRun.Home(data,
            "tap WidgetHome/btnSupport", "wait 0.5", "screen", "tap WidgetBuyAmmo/btnBuyAmmo", "wait 1",
            "tap WidgetHome/btnAntiMissile", "wait 0.5", "slide WidgetBuyAmmo/sldrMain 0.5", "screen", "tap WidgetBuyAmmo/btnBuyAmmo", "wait 1",
            "tap WidgetHome/btnMissileSlot1", "wait 1", "tap SampleScrollItem(Clone)/btnBuyAmmo", "wait 0.5", "tap WidgetBuyAmmo/btnBuyAmmo", "wait 1", "back", "wait 1",
            "tap WidgetHome/btnMissileSlot2", "wait 1", "tap SampleScrollItem(Clone)/btnBuyAmmo", "wait 0.5", "tap WidgetBuyAmmo/btnBuyAmmo", "wait 1", "back", "wait 1",
            "screen"));
        Assert.Contains("lblTitle: Ammo for Wingman", s[0]);
        Assert.Contains("lblGoldAmount: 200", s[0]);
        // The slider at 0.5: 20 flare packs of 5 rounds for 20 x 50 gold.
        Assert.Contains("lblAmmo: 100", s[1]);
        Assert.Contains("lblGoldAmount: 1,000", s[1]);
        Assert.Contains("lblGold: 3,940", s[2]);
        // Each buy adds to the home screen's starting stock of 1,000, 20, 12, 10 anti-missile and
        // 3 support. Slot 1 gains 100 to reach 1,100, slot 2 gains 4 to reach 24, the half slider
        // gains 100 anti-missile rounds to reach 110, and the wingman gains 1 to reach 4; slot 3
        // stays at 12.
        foreach (var label in new[] { "lblAmount: 1,100", "lblAmount: 24", "lblAntiMissile: 110", "lblSupport: 4" })
            Assert.Contains(label, s[2]);
        var account = GameRun.Account(data);
        var missiles = ((string)account["missiles_data"]).Split(';');
        // The starting slots carry weapons 0 and 5, and the anti-missile and wingman stocks sit at
        // ids 15 and 16 of missiles_data.
        Assert.Equal(new[] { "A1100,U1", "A24,U1", "A110,U1", "A4,U1" }, new[] { missiles[0], missiles[5], missiles[15], missiles[16] });
        Assert.Equal(3940, (int)account["gold"]);
    }
}
