/*
 * Drives whole game runs from scripted command lists and checks the printed screens and the stored
 * account for the profile, backup restore, gift code, invite code and ranking flows. Each test
 * makes fresh player folders with GameRun.NewPlayer and feeds GameRun.Play commands such as wait,
 * tap, type and screen. GameRun.Screens then splits the output so that s[i] is the print of the
 * i-th screen command. GameRun.Account reads the account the server stored, and the asserts
 * compare its fields with what the screens showed.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class AccountTests
{
    // The screen prints of one run, in order.

    static int Gold(string screen) => int.Parse(Regex.Match(screen, @"\nlblGold: ([\d,]+)").Groups[1].Value.Replace(",", ""));

    [Fact]
    public void ProfileRenamesWithoutMarksAndChangesAvatar()
    {
        string data = GameRun.NewPlayer();
        string old = (string)GameRun.Account(data)["name"];
        var s = GameRun.Screens(GameRun.Play(data, "wait 8", "tap GUITop/btnProfile", "tap WidgetSetting/btnChangeName", "wait 1",
            "type WidgetChangeName/txtInput", "tap WidgetChangeName/btnOK", "wait 1", "screen",
            "type WidgetChangeName/txtInput Ace:Pilot#\\7", "tap WidgetChangeName/btnOK", "wait 1",
            "tap WidgetSetting/btnAvatar", "tap SampleSmallAvatar(Clone)#3", "wait 2", "screen"));
        // An empty name leaves OK off: the popup stays and the old name too.
        Assert.Contains("[WidgetChangeName]", s[0]);
        // The first screen command comes right after OK is tapped on an empty input, so the popup
        // is still open and the top bar still holds the name made for the new player.
        Assert.Contains("\nlblPlayerName: " + old, s[0]);
        Assert.DoesNotContain("[WidgetChangeName]", s[1]);
        // Marks are dropped and letters and digits kept: the C# literal gives Ace:Pilot#\7 with
        // one backslash, which loses its colon, hash and backslash to become AcePilot7.
        Assert.Contains("\nlblPlayerName: AcePilot7", s[1]);
        // Both name labels on the screen carry the new name, not just one of them.
        Assert.Contains("lblUserName: AcePilot7", s[1]);
        var account = GameRun.Account(data);
        Assert.Equal("AcePilot7", (string)account["name"]);
        // Tapping the third small avatar clone stores avatar_no 3.
        Assert.Equal(3, (int)account["avatar_no"]);
    }

    [Fact]
    public void RestoreByCodeAndPasswordOnSecondFolder()
    {
        string first = GameRun.NewPlayer(), second = GameRun.NewPlayer();
        var account = GameRun.Account(first);
        string code = (string)account["client_un"];
        // The first try keeps the part of the code before the dash and puts 1 after it, and it is
        // refused. The second types the whole code upper-cased and is accepted, so matching
        // ignores case.
        var s = GameRun.Screens(GameRun.Play(second, "wait 8", "tap GUITop/btnProfile", "tap WidgetSetting/btnSaveRestore",
            "type WidgetSetting/lblUserIDRestore " + code.Split('-')[0] + "-1", "tap WidgetSetting/btnManualRecovery", "wait 0.5", "screen", "wait 2",
            "type WidgetSetting/lblUserIDRestore " + code.ToUpper(), "tap WidgetSetting/btnManualRecovery", "wait 1", "screen"));
        Assert.Contains("lblMainText: This backup ID or password is not correct.", s[0]);
        Assert.Contains("lblMainText: Restart the game to apply this change.", s[1]);
        // After the restore, the profile shows the first player's name on the second folder.
        Assert.Contains("\nlblPlayerName: " + (string)account["name"], s[1]);
        // The second folder now stores the first player's code with the same casing the first
        // player had, not the upper-cased text that was typed.
        Assert.Equal(code, (string)GameRun.Account(second)["client_un"]);

        // A new start on the second folder shows the restored code as its backup ID, so the
        // restore outlasts a restart.
        string next = GameRun.Play(second, "wait 8", "tap GUITop/btnProfile", "wait 1", "screen");
        Assert.Contains("lblUserIDSave: " + code, next);
    }

    [Fact]
    public void GiftCodeAddsGoldOnceWrongAndUsedCodesToast()
    {
        string data = GameRun.NewPlayer();
        // A popup at start offers the gift code, and nogift is refused. SkyGift, with a capital
        // and a trailing space, is accepted and stored as skygift. So the later skygift, typed
        // from the profile settings, counts as the same code and is already used.
        string output = GameRun.Play(data, "wait 8", "tap WidgetGiftCodePopup/btnRedeem", "wait 1",
            "type WidgetGiftCode/lblInput nogift", "tap WidgetGiftCode/btnRedeem", "wait 0.3", "screen", "wait 2",
            "type WidgetGiftCode/lblInput SkyGift ", "tap WidgetGiftCode/btnRedeem", "wait 0.3", "screen", "wait 2", "screen",
            "tap GUITop/btnProfile", "tap WidgetSetting/btnGiftCode", "wait 1",
            "type WidgetGiftCode/lblInput skygift", "tap WidgetGiftCode/btnRedeem", "wait 0.3", "screen", "wait 2", "screen");
        var s = GameRun.Screens(output);
        Assert.Contains("lblMainText: This gift code is not valid.", s[0]);
        Assert.Contains("lblMainText: You got 1000 gold!", s[1]);
        Assert.Equal(Gold(s[0]) + 1000, Gold(s[2]));
        // The gift also logs an analytics event with its amount; that line is looked for in the
        // raw output, not in a screen.
        Assert.Contains("Firebase event shop_gift_gold: shop_gift_gold=1000", output);
        Assert.Contains("lblMainText: You have already used this gift code.", s[3]);
        // The reused code adds no gold.
        Assert.Equal(Gold(s[2]), Gold(s[4]));
        var account = GameRun.Account(data);
        Assert.Equal(Gold(s[4]), (int)account["gold"]);
        Assert.Equal("skygift", (string)account["gift_code"]);
    }

    [Fact]
    public void InviteCodeGivesGoldToBothOwnUsedAndWrongCodesToast()
    {
        string inviter = GameRun.NewPlayer(), data = GameRun.NewPlayer();
        string theirs = ((string)GameRun.Account(inviter)["client_un"]).Split('-')[0];
        string mine = ((string)GameRun.Account(data)["client_un"]).Split('-')[0];
        // Each redeem opens the invite popup from settings, types the code, taps Redeem and prints
        // a screen half a second later, then waits 2 seconds.
        string[] redeem(string code) => new[] { "tap WidgetSetting/btnInviteFriend", "wait 1", "type WidgetInviteCode/lblInput " + code,
            "tap WidgetInviteCode/btnRedeem", "wait 0.5", "screen", "wait 2" };
        var s = GameRun.Screens(GameRun.Play(data, new[] { "wait 8", "tap GUITop/btnProfile", "tap WidgetSetting/btnInviteFriend", "wait 1", "screen", "back", "wait 1" }
            .Concat(redeem("zzzzzzz")).Concat(redeem(mine)).Concat(redeem(theirs.ToUpper())).Concat(redeem(theirs)).Concat(new[] { "screen" }).ToArray()));
        // The invite code is the part of client_un before the dash, shown upper-cased.
        Assert.Contains("lblMyCode: " + mine.ToUpper(), s[0]);
        Assert.Contains("lblMainText: This invite code is not valid.", s[1]);
        Assert.Contains("lblMainText: This is your own invite code.", s[2]);
        Assert.Contains("lblMainText: Invite code accepted. You got 500 gold!", s[3]);
        // Typed upper-cased, the inviter's code was accepted; the same code in lower case is then
        // refused, since only one invite code is taken per account.
        Assert.Contains("lblMainText: You have already used an invite code.", s[4]);
        // Across the five tries the gold rose by 500 once only.
        Assert.Equal(Gold(s[0]) + 500, Gold(s[5]));
        Assert.Equal(Gold(s[5]), (int)GameRun.Account(data)["gold"]);

        // The inviter's gold comes at its next start, beside the daily reward shown there.
        int before = (int)GameRun.Account(inviter)["gold"];
        string next = GameRun.Play(inviter, "wait 8", "screen");
        // The daily reward amount is read from its popup on this start rather than assumed.
        int reward = int.Parse(Regex.Match(next, @"lblRewardAmount: (\d+)").Groups[1].Value);
        Assert.Equal(before + reward + 500, Gold(next));
        Assert.Equal(before + reward + 500, (int)GameRun.Account(inviter)["gold"]);
    }

    [Fact]
    public void RankingsListServerAccountsWithMyRank()
    {
        string data = GameRun.NewPlayer();
        var s = GameRun.Screens(GameRun.Play(data, "wait 8", "tap WidgetHome/btnLeaderBoard", "wait 2", "screen",
            "tap WidgetRanking/btnTopWaves", "wait 2", "screen"));
        string me = (string)GameRun.Account(data)["name"];
        foreach (var (screen, label) in new[] { (s[0], "lblMyRankScore"), (s[1], "lblMyRankWave") })
        {
            // The accounts the server holds fill the rows (the top 100), mine at my rank.
            int rank = int.Parse(Regex.Match(screen, label + @": (\d+)").Groups[1].Value);
            // At rank 7 the screen must hold 7 to 100 rows and a row numbered .7 with my name. At
            // rank 250 the lower bound is min(250, 100) = 100, so exactly 100 rows are needed and
            // my row is not looked for.
            Assert.InRange(Regex.Matches(screen, @"lblNumber: \.\d+\s+lblPlayerName: ").Count, Math.Min(rank, 100), 100);
            Assert.True(rank > 100 || screen.Contains("lblNumber: ." + rank + "\n  lblPlayerName: " + me));
        }
    }
}
