using Xunit;

public class StartTests : Play
{
    [Fact]
    public void LogosPlayInTurnThenTheMainMenuLoads()
    {
        Assert.Equal("Logo", Scene);
        Assert.Contains("publisher", Run("wait 0.1", "show"));
        Run("wait 2.1");
        Assert.Contains("studio", Run("show"));
        Assert.Equal("Scene: MainMenu\n", Run("wait 2"));
        Assert.Contains("Menu/MainMenu/NewGame/Text: New game", Run("show"));
        Assert.Empty(Errors);
    }
}
