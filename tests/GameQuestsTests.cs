using System.IO;
using System.Linq;
using Xunit;

public class GameQuestsTests : Play
{
    [Fact]
    public void ANewGameActivatesTheFirstQuestWhichAutosavesAndPublishesTheDirective()
    {
        Run("wait 5", "click Menu/MainMenu/NewGame", "wait 1", "hold Space 4", "wait 10");
        Assert.Equal("Game", Scene);
        var quests = QuestManager.instance;
        Assert.Contains(quests.activeQuests.Cast<Quest>(), q => q.fullStateName == "main.intro");
        Assert.Equal("$25000", QuestManager.ActiveQuest);
        var saves = Path.Combine(Home, "Documents", "DefaultCompany", "Game", "Saves");
        Assert.Single(Directory.GetFiles(saves, "*.bin"));
        Assert.Single(Directory.GetFiles(saves, "*.data"));
        var directive = Assert.Single(Directives.instance.publishedDirectives);
        Assert.Equal("dir_1", directive.stateName);
        Assert.True(Directives.instance.IsItemForbidden(InventoryItemBase.FindItem("vodka")));
        Assert.True(Directives.instance.IsActionForbidden(NPCAction.AllNpcActions.First(a => a.name == "drink")));
        Assert.True(Errors.Length == 0, string.Join("\n", Errors));
    }
}
