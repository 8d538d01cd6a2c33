using Xunit;

public class GameUiTests : Play
{
    [Fact]
    public void ANewGameReachesTheGameWithTheHudShowingTheDateAndTheMoney()
    {
        Run("wait 5", "click Menu/MainMenu/NewGame", "wait 1", "hold Space 4", "wait 3");
        Assert.Equal("Game", Scene);
        var date = TimeManager.instance.DateTime;
        var hud = Run("show SceneGui/hud");
        Assert.Contains("SceneGui/hud/date: " + date.Day + " " + Misc.MonthToString(date.Month) + "\n", hud);
        Assert.Contains("SceneGui/hud/money/value: " + Funds.instance.money + "\n", hud);
        NoErrors();
    }
}
