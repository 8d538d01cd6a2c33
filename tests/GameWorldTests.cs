using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class GameWorldTests : Play
{
    [Fact]
    public void AFlatsNumberPlateIsAWorldTextInTheLanguageBrokenToItsWidth()
    {
        Run("wait 5", "set Menu/MainMenu/Language 1");
        NewGame();
        Assert.Contains("Building/flat_00/apartment_00/Door/plate: Ваша / квартира\n", Run("show"));
    }

    [Fact]
    public void ANewGameRunsAMinuteWithTheTenantsLivingInTheirFlats()
    {
        Run("wait 5", "click Menu/MainMenu/NewGame", "wait 1", "hold Space 4", "wait 3");
        Assert.Equal("Game", Scene);
        var start = TimeManager.instance.DateTime;
        var tenants = new Dictionary<string, string> { ["disgasting"] = "flat_01", ["tenant_woman"] = "flat_02" }
            .ToDictionary(t => GameObject.Find("Building/" + t.Value + "/" + t.Key).GetComponent<Npc>(), t => "apartment_" + t.Value.Substring(5));
        var done = tenants.Keys.ToDictionary(n => n, n => new HashSet<string>());
        for (int i = 0; i < 60; i++)
        {
            Run("wait 1");
            foreach (var n in tenants.Keys) if (n.CurrentAction) done[n].Add(n.CurrentAction.name);
        }
        Assert.True(TimeManager.instance.DateTime > start.AddHours(2));
        foreach (var (npc, flat) in tenants)
        {
            Assert.Equal(flat, npc.apartment.name);
            Assert.Same(npc.apartment, npc.CurrentApatment);
            Assert.Contains(npc, npc.apartment.roomers);
            Assert.True(done[npc].Count >= 2, npc.name + " did only " + string.Join(", ", done[npc]));
        }
        NoErrors();
    }

    [Fact]
    public void AFurnitureCellKnowsItsFlatLightsUpForAnItemAndGivesBackTheItemItReplaces()
    {
        NewGame();
        var cell = Kit.Go("cell", Kit.Go("slot", Flat(1).transform.Find("Props")).transform).With<FurnitureCell>(c =>
            (c.ShopButton, c.RemoveButton) = (Kit.Button(c.transform, "shop"), Kit.Button(c.transform, "remove")));
        var spot = cell.gameObject.With<BoxCollider>();
        GameObject.Find("Building").With<FurnitureController>();
        Run("wait 0.1");
        ShopItem Item() { var i = ScriptableObject.CreateInstance<ShopItem>(); typeof(ShopItem).GetField("m_Prefab").SetValue(i, Kit.Go("chair")); return i; }
        var (first, second) = (Item(), Item());
        Assert.True(cell.CanInstall());
        FurnitureController.instance.InstallItem(first);
        Assert.True(spot.enabled);
        ((IPointerDownHandler)cell).OnPointerDown(null);
        FurnitureController.instance.InstallItem(second);
        Assert.False(spot.enabled);
        ((IPointerDownHandler)cell).OnPointerDown(null);
        Assert.Equal((second, 1), (cell.ShopItem, first.count));
        NoErrors();
    }
}
