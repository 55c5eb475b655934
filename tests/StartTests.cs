using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartMakesAnAccountAndSecondStartLogsInToHome()
    {
        string data = GameRun.NewFolder();
        string first = GameRun.Play(data, "wait 10", "screen");
        Assert.Contains("[WidgetStrikeBegin]", first);
        var account = GameRun.Account(data);
        Assert.Equal(5000, (int)account["gold"]);

        string second = GameRun.Play(data, "wait 8", "screen");
        Assert.Contains("lblPlayerName: " + (string)account["name"], second);
        Assert.Contains("[WidgetHome]", second);
        Assert.Contains("lblFighterName: Falcon", second);
    }
}
