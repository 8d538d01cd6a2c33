// Click-to-move, floors and the context menu; the inventory window and money items — from a new game.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerTests : Play
{
    const string Menu = "click SceneGui/player_actions/ActionButton(Clone)#", Door1 = "Building/flat_01/apartment_01/Door";
    static Vector3 At => Player.instance.transform.position;
    /// <summary>The context menu's buttons by icon, "(x)" when disabled.</summary>
    static string MenuIcons() => string.Join(" ", PlayerActionsUI.instance.GetComponentsInChildren<Button>()
        .Select(b => b.transform.Find("image").GetComponent<Image>().overrideSprite.name + (b.interactable ? "" : "(x)")));

    // ---------- click-to-move, floors, the context menu ----------

    [Fact]
    public void ClicksWalkToAFloorSpotAndOtherFloorsAndTheDoorsMenuRunsItsActionsByAccess()
    {
        NewGame();
        Assert.Equal(0, Player.instance.GetFloorNumber());
        // Clicked floors: the player walks there by the stairs; with the mouse in use the floor selector stays hidden.
        Run("click Floors/ground1", "wait 5");
        Assert.Equal((1, -1.8f, false), (Player.instance.GetFloorNumber(), Mathf.Round(At.x * 10) / 10, FloorSelector.instance.Shown));
        // Flat 3 stands empty: nothing to unlock, nobody to knock, and no peeping there.
        Run("click Floors/ground2", "wait 5", "click Building/flat_03/apartment_03/Door", "wait 0.5");
        Assert.Equal((2, "icon_unlock_door(x) icon_knock(x) icon_peep(x)"), (Player.instance.GetFloorNumber(), MenuIcons()));
        Run("click Floors/ground0", "wait 8");
        Assert.Equal(0, Player.instance.GetFloorNumber());

        // Flat 1 with its tenant at home: all three; peeping shows the cone until the player walks off.
        Run("click Floors/ground1", "wait 5", $"click {Door1}", "wait 0.5");
        Assert.Equal("icon_unlock_door icon_knock icon_peep", MenuIcons());
        var door = Host.Find(Door1).GetComponent<Door>();
        Run(Menu + "3", "wait 3");
        Assert.True(door.PeepCone.activeSelf);
        Run("click Floors/ground1", "wait 2");
        Assert.False(door.PeepCone.activeSelf);
        // A knock: the tenant lets him in, and with the door open there is nothing to unlock.
        Run($"click {Door1}", "wait 0.5", Menu + "2");
        Until(() => Flat(1).FullAccess);
        Run($"click {Door1}", "wait 0.5");
        Assert.Equal("icon_unlock_door(x) icon_knock icon_peep", MenuIcons());
        NoErrors();
    }

    [Fact]
    public void UnlockingAFlatWhoseTenantIsHomeLetsTheLandlordInAndTheTenantCatchesHim()
    {
        NewGame();
        // The door stays open a moment after the lock gives: long enough for the tenant to see who comes in.
        Run("click Floors/ground1", "wait 5", $"click {Door1}", "wait 0.5", Menu + "1");
        Until(() => GameObject.Find("SceneGui/dialogue/container/bubble_right"), 10);
        Assert.Equal("SceneGui/dialogue/container/bubble_right/text: What are you doing in my flat?!\n", Run("show SceneGui/dialogue"));
        Assert.True(Player.instance.IsLocked);
        NoErrors();
    }

    [Fact]
    public void ASecondClickOnAPropTheBuggingPlayerStandsInFrontOfReachesItThroughHim()
    {
        NewGame();
        Run("click SceneGui/hud/shop", "click SceneGui/shop/items/ShopCell(Clone)#2/buy", "click SceneGui/shop/Close");
        Knock(1);
        const string Sofa = "Building/flat_01/apartment_01/Props/sofa"; // the tenant drinks in front of his wardrobe
        Run($"click {Sofa}", "wait 0.5", Menu + "3", "wait 5", $"click {Sofa}", "wait 0.5");
        Assert.Equal(("icon_search icon_repair(x) icon_install_tap", 4f), (MenuIcons(), Mathf.Round(At.y * 10) / 10)); // he stays on the floor
        NoErrors();
    }

    [Fact]
    public void TheMinistrysOrderBreaksAWardrobeThatOnlyToolsRepairAndItsTenantIsGlad()
    {
        NewGame();
        Call(); // the first call: the Ministry introduces itself
        Call(3, 2); // evidence: break the wardrobe in flat 1
        const string Wardrobe = "Building/flat_01/apartment_01/Props/wardrobe";
        var wardrobe = Host.Find(Wardrobe).GetComponent<SearchableProps>();
        Assert.True(wardrobe.Broke);
        Knock(1);
        // Broken, it can't be searched; repairing it without tools shows the missing tools.
        Run($"click {Wardrobe}", "wait 0.5");
        Assert.Equal("icon_search(x) icon_repair", MenuIcons());
        Run(Menu + "2", "wait 0.5");
        var bubble = PlayerActionsUI.instance.MissingItemBubble;
        Assert.Equal((true, "icon_tools"), (bubble.activeInHierarchy, bubble.transform.Find("item").GetComponent<Image>().overrideSprite.name));
        Run("wait 3");
        Assert.True(wardrobe.Broke);
        // With tools bought it is repaired, the tools are used up, the order is done and the tenant at home is glad.
        Run("click SceneGui/hud/shop", "click SceneGui/shop/items/ShopCell(Clone)#4/buy", "click SceneGui/shop/Close", $"click {Wardrobe}", "wait 0.5", Menu + "2");
        Until(() => !wardrobe.Broke, 10);
        Assert.Null(Player.instance.inventory.Find("tools"));
        Until(() => Tenant("tenant_man").CurrentAction?.name == "repaired", 20); // after what he is doing
        Assert.Contains(QuestManager.instance.activeQuests.Cast<Quest>(), q => q.fullStateName == "phone.orders");
        NoErrors();
    }

    [Fact]
    public void AnArrestedTenantsThingsWaitInTheOutBoxUntilRemoveBoxClearsIt()
    {
        NewGame();
        Call();
        Call(1, 3); // the police: arrest the tenant of flat 1
        var box = Flat(1).m_OutBox;
        Run("set SceneGui/hud/speed_up true");
        Until(() => box.gameObject.activeSelf, 60);
        Assert.Equal("book money_100 vodka", string.Join(" ", box.Inventory.Select(i => i.name).OrderBy(x => x)));
        Run("set SceneGui/hud/speed_up false", "click Floors/ground1", "wait 5", "click Building/flat_01/apartment_01/OutBox", "wait 0.5");
        Assert.Equal("icon_search icon_remove_box", MenuIcons());
        Run(Menu + "2", "wait 3");
        Assert.False(box.gameObject.activeSelf);
        Assert.Empty(box.Inventory);
        NoErrors();
    }

    // ---------- the inventory window ----------

    static string Listed() => string.Join(" ", InventoryWindow.instance.InventoryItems.Select(v => v.item.name + ":" + v.item.count).OrderBy(x => x));

    [Fact]
    public void TheInventoryListsBoughtItemsWithCountsAndATakenMoneyItemTurnsIntoMoney()
    {
        NewGame();
        Run("click SceneGui/hud/shop", "click SceneGui/shop/items/ShopCell(Clone)#1/buy", "click SceneGui/shop/items/ShopCell(Clone)#1/buy", "click SceneGui/shop/items/ShopCell(Clone)#2/buy", "click SceneGui/shop/Close");
        Assert.Contains("SceneGui/inventory/items/InventoryItemView(Clone)/count/value: 2\n", Run("click SceneGui/hud/inventory", "wait 1", "show SceneGui/inventory"));
        Assert.Equal("camera_lvl0:2 tap_lvl0:1", Listed());
        Run("click SceneGui/hud/inventory", "wait 1");

        // In the evening flat 1 stands empty; the money in its furniture, taken, is money half a second later.
        Knock(1);
        EveningOut();
        Run("set SceneGui/hud/speed_up false", "click Floors/ground1", "wait 3", "click Building/flat_01/apartment_01/Props/" + Holder("money_100"), "wait 1", Menu + "1");
        Until(() => GameObject.Find("SceneGui/props_inventory/") != null, 10);
        Assert.Contains("PropsInventoryItemView(Clone)/name: Money\n", Run("show SceneGui/props_inventory"));
        int money = Funds.instance.money;
        Pick("money_100");
        Run("click SceneGui/props_inventory/description/take/Take");
        Assert.Equal((money, "camera_lvl0:2 money_100:1 tap_lvl0:1"), (Funds.instance.money, Listed()));
        Run("wait 0.6");
        Assert.Equal((money + 100, "camera_lvl0:2 tap_lvl0:1"), (Funds.instance.money, Listed()));
        NoErrors();
    }

    [Fact]
    public void LeavingTheGameForTheMenuReleasesThePlayerFromTheDialoguesCommands()
    {
        NewGame();
        Run("click SceneGui/hud/menu", "click OverlappingWindows/InGameMenu/Exit", "click OverlappingWindows/ExitConfirmation/Yes", "wait 3");
        var commands = (System.Delegate)typeof(Yarn.Unity.Example.ExampleDialogueUI).GetField("CommandEvent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        Assert.Equal("MainMenu", Scene);
        Assert.DoesNotContain(commands?.GetInvocationList() ?? new System.Delegate[0], d => d.Target is Player); // the police, paramedic and dealer leave it too
    }
}
