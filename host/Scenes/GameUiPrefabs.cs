// The Game scene's ui templates (inactive objects under SceneGui's "templates" that lists, icons and menus clone),
// the small builders GameUi uses, and the host's stand-in for the ui's animation events.
using System.Linq;
using System.Reflection;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class GameUi
{
    static Transform s_Templates;

    static GameObject U(Transform p, string name, bool active = true) => Kit.Ui(name, p, active);
    static Text L(Transform p, string name, string text = "", bool active = true) => Kit.Label(p, name, text, active);
    /// <summary>A text that shows "$n" ids the code hands it (data names and descriptions) in the current language.</summary>
    static Text Loc(Transform p, string name) => U(p, name).With<LocalizedText>();
    static Image I(Transform p, string name, bool active = true) => Kit.Image(p, name, active);
    static Button Btn(Transform p, string name, string label, UnityAction click, bool active = true) => Kit.Button(p, name, label, click, active);
    static ListView List(Transform p, string name, Component item) => U(p, name).With<ListView>(l => l.m_ItemPrefab = item ? item.gameObject : null);
    static GameObject Tpl(string name) => U(s_Templates, name);
    static Outline Effect(GameObject go) => go.With<Outline>(o => o.enabled = false);
    static void Private(object o, string field, object value) =>
        o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
    /// <summary>The toggle's isOn setter as a listener (the editor offers property setters too).</summary>
    static UnityAction<bool> IsOn(Toggle t) => (UnityAction<bool>)System.Delegate.CreateDelegate(typeof(UnityAction<bool>), t, "set_isOn");

    /// <summary>A form's dropdown: the pad's Action1 opens its list a focus layer up, and picking an item comes back down.</summary>
    static DropdownEx Drop(Transform p, string name, params string[] options) => U(p, name).With<DropdownEx>(d =>
    {
        d.captionText = Loc(d.transform, "Label");
        d.options.AddRange(options.Select(o => new Dropdown.OptionData(o)));
        d.template = (RectTransform)U(d.transform, "Template", false).transform.Grid();
        var item = Kit.Toggle(d.template, "Item").Pad(1);
        Loc(item.transform, "Label");
        item.gameObject.With<GamepadSelectable>(s => s.m_DecLayer = true);
        d.Pad().gameObject.With<GamepadSelectable>(s => s.m_IncLayer = true);
    });

    /// <summary>The apartments' dropdown: a placeholder, then the flat numbers from first on.</summary>
    static string[] Flats(int first) => new[] { "$21040" }.Concat(Enumerable.Range(first, 10 - first).Select(n => n.ToString())).ToArray();

    static ToolTip Tip(GameObject go) => go.With<ToolTip>(t => t.m_Content = U(go.transform, "tooltip").With<ToolTipContent>(c =>
    {
        c.m_Image = I(c.transform, "back");
        c.m_Text = L(c.m_Image.transform, "text");
    }));

    /// <summary>An animator whose controller plays one clip of that name (code reads clip lengths by name).</summary>
    static Animator Clip(GameObject go, string clip, float length, params string[] parameters)
    {
        var a = Kit.Animator(go, parameters);
        State(a, clip, length);
        return a;
    }

    static void State(Animator a, string name, float clip = 0, params StateMachineBehaviour[] behaviours) =>
        a.runtimeAnimatorController.states.Add(new RuntimeAnimatorController.State
        {
            name = name, motion = clip > 0 ? new AnimationClip { name = name, length = clip } : null, behaviours = behaviours.ToList()
        });

    /// <summary>A transition on a bool/trigger parameter (If or IfNot), or at the end of the state's clip when param is null.</summary>
    static void Transition(Animator a, string from, string to, string param = null, bool on = true)
    {
        var t = new RuntimeAnimatorController.Transition { from = from, to = to, hasExitTime = param == null };
        if (param != null)
            t.conditions.Add(new RuntimeAnimatorController.Condition { parameter = param, mode = on ? RuntimeAnimatorController.ConditionMode.If : RuntimeAnimatorController.ConditionMode.IfNot });
        a.runtimeAnimatorController.transitions.Add(t);
    }

    static ClipEnd OnClipEnd(string method)
    {
        var c = ScriptableObject.CreateInstance<ClipEnd>();
        c.Method = method;
        return c;
    }

    static GameObject Highlight(GameObject go)
    {
        var selection = U(go.transform, "selection", false);
        Clip(selection, "quest_effect", 1f);
        go.With<ItemHighlightingEffect>(h => h.m_Selection = selection);
        return go;
    }

    /// <summary>A condition line of a quest: its "text" and the animator its check mark plays.</summary>
    static GameObject ConditionTpl()
    {
        var go = Tpl("Condition");
        L(go.transform, "text");
        Kit.Animator(U(go.transform, "mark"), "Show");
        return go;
    }

    static QuestView QuestViewTpl(GameObject condition)
    {
        var go = Kit.Image(s_Templates, "QuestView").gameObject;
        var v = go.With<QuestView>();
        var t = go.transform;
        Kit.On(go.With<Button>().onClick, v.OnSelect);
        v.m_Header = L(t, "header");
        v.m_Text = L(t, "text");
        v.m_GiverImage = I(t, "giver");
        v.m_ConditionsHeader = L(t, "conditions_header", "$21025").gameObject;
        v.m_Conditions = List(t, "conditions", condition.transform);
        v.m_CompleteColor = Color.green;
        var timer = U(t, "timer");
        v.m_TimeAnimator = Kit.Animator(timer, "koeff:f");
        v.m_TimeText = L(timer.transform, "time");
        v.m_CompletePrint = I(t, "complete", false);
        v.m_ExpiredPrint = I(t, "expired", false);
        v.m_RewardTitle = L(t, "reward_title", "$21026").gameObject;
        v.m_RewardPlate = U(t, "reward");
        v.m_RewardMoney = U(v.m_RewardPlate.transform, "money");
        L(v.m_RewardMoney.transform, "value");
        v.m_RewardState = U(v.m_RewardPlate.transform, "state_points");
        L(v.m_RewardState.transform, "value");
        Highlight(go);
        return v;
    }

    static QuestViewLog QuestViewLogTpl(GameObject condition)
    {
        var go = Kit.Image(s_Templates, "QuestViewLog").gameObject;
        var v = go.With<QuestViewLog>();
        var t = go.transform;
        Kit.On(go.With<Button>().onClick, v.OnClick);
        v.m_Text = L(t, "text");
        v.m_TimeText = L(t, "time");
        v.m_Conditions = List(t, "conditions", condition.transform);
        v.m_CompleteColor = Color.green;
        v.m_ImportantColor = Color.yellow;
        v.m_NotImportantColor = Color.white;
        v.m_CompletePrint = I(t, "complete", false);
        v.m_ExpiredPrint = I(t, "expired", false);
        v.m_Progress = I(t, "progress");
        var arrows = U(t, "arrows").transform;
        v.ArrowDownButton = Btn(arrows, "down", null, v.ArrowDownButtonPress);
        v.ArrowUpButton = Btn(arrows, "up", null, v.ArrowUpButtonPress, false);
        v.ConditionCompletion = Clip(U(t, "completion"), "animation_line_select", 0.5f, "Show");
        v.CompletedConditionSprite = Resources.Load<Sprite>("check_mark");
        return v;
    }

    static DirectiveItemView DirectiveItemTpl()
    {
        var go = Tpl("DirectiveItemView");
        return go.With<DirectiveItemView>(v => { v.m_Icon = I(go.transform, "icon"); v.m_Tooltip = Tip(go); });
    }

    static DirectiveView DirectiveViewTpl(DirectiveItemView item)
    {
        var v = Tpl("DirectiveView").With<DirectiveView>();
        var t = v.transform;
        v.m_BackImage = I(t, "back");
        v.m_Header1 = L(t, "number");
        v.m_Header2 = L(t, "date");
        v.m_Text = L(t, "text");
        v.m_IconsList = List(t, "icons", item);
        v.m_ItemPrefab = item.gameObject;
        return v;
    }

    /// <summary>A draggable dossier entry (an item/action or an interest): icon, tooltip, button and gamepad selection.</summary>
    static T DossierItemTpl<T>(string name) where T : Component
    {
        var go = Kit.Image(s_Templates, name).gameObject;
        go.With<Button>().Pad();
        var v = go.With<T>();
        v.GetType().GetField("m_Image").SetValue(v, go.GetComponent<Image>());
        v.GetType().GetField("m_Tooltip").SetValue(v, Tip(go));
        Kit.On(go.GetComponent<Button>().onClick, (UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), v, "OnClick"));
        return v;
    }

    static DossierApartmentInfo ApartmentInfoTpl()
    {
        var npc = Kit.Image(s_Templates, "DossierNpcInfo").gameObject.With<DossierNpcInfo>();
        Kit.On(npc.gameObject.With<Button>().Pad().onClick, npc.OnClick);
        npc.m_Photo = I(npc.transform, "photo");
        npc.m_Exclamation = I(npc.transform, "exclamation", false).gameObject;

        var v = Highlight(Tpl("DossierApartmentInfo")).With<DossierApartmentInfo>();
        var t = v.transform;
        v.m_ShortPanel = U(t, "short");
        v.m_ShortApartmentName = Loc(v.m_ShortPanel.transform, "name");
        v.m_LongPanel = U(t, "long");
        v.m_LongApartmentName = Loc(v.m_LongPanel.transform, "name");
        v.m_NpcInfos = List(t, "npcs", npc).Grid(50, 50);
        v.m_ActionButton = Btn(v.m_LongPanel.transform, "action", null, v.OnButtonClick).Pad();
        v.m_Action = L(v.m_ActionButton.transform, "Text");
        v.m_Price = U(v.m_ActionButton.transform, "price");
        v.m_PriceText = L(v.m_Price.transform, "value");
        return v;
    }

    static ReportResultView ReportResultTpl()
    {
        var v = Tpl("ReportResultView").With<ReportResultView>();
        var t = v.transform;
        v.m_Print = I(t, "print");
        v.m_PrintSprites = new[] { "report", "characteristic", "blackmail" }.Select(s => Resources.Load<Sprite>("print_" + s)).ToArray();
        v.m_ReportContent = U(t, "report");
        var r = v.m_ReportContent.transform;
        v.m_Title = L(r, "title");
        v.m_Date = L(r, "date");
        v.m_Subject = L(r, "subject");
        v.m_Verdict = L(r, "verdict");
        v.m_Money = L(r, "money");
        v.m_TextContent = U(t, "message");
        v.m_Text = L(v.m_TextContent.transform, "text");
        v.m_VerdictImage = I(t, "stamp");
        v.m_SuccessSprite = Resources.Load<Sprite>("stamp_success");
        v.m_ErrorSprite = Resources.Load<Sprite>("stamp_error");
        return v;
    }

    static BillView BillTpl()
    {
        var v = Tpl("BillView").With<BillView>();
        var t = v.transform;
        v.Description = L(t, "description");
        v.Money = L(t, "money");
        var timer = U(t, "timer");
        v.TimeAnimator = Kit.Animator(timer, "koeff:f");
        v.TimeText = L(timer.transform, "hours");
        v.Pay = Btn(t, "Pay", "$21012", null).Pad();
        return v;
    }

    static DayStatisticsView DayStatisticsTpl()
    {
        var v = Tpl("DayStatisticsView").With<DayStatisticsView>();
        var t = v.transform;
        DayStatisticsText S(string n) => L(t, n).gameObject.With<DayStatisticsText>();
        v.m_Title = L(t, "title");
        v.m_ProfitMoney = S("profit_money"); v.m_ProfitState = S("profit_state_points");
        v.m_CostsMoney = S("costs_money"); v.m_CostsState = S("costs_state_points");
        v.m_TotalMoney = S("total_money"); v.m_TotalState = S("total_state_points");
        return v;
    }

    static InventoryItemView InventoryItemTpl()
    {
        var v = Tpl("InventoryItemView").With<InventoryItemView>();
        var t = v.transform;
        v.m_SelectButton = Kit.Toggle(t, "select");
        v.m_Image = I(v.m_SelectButton.transform, "icon");
        v.m_CountImage = I(t, "count").gameObject;
        v.m_CountText = L(v.m_CountImage.transform, "value");
        var buy = Btn(t, "buy", "$21030", v.OnBuyClick, false);
        v.m_BuyButton = buy.gameObject;
        v.m_PriceText = L(buy.transform, "price");
        return v;
    }

    static void Hover(GameObject go, UnityAction enter, UnityAction exit) => go.With<PointerEnterHandler>(h =>
    {
        Kit.On(h.m_EnterEvent, enter);
        Kit.On(h.m_ExitEvent, exit);
    });

    static PropsInventoryItemView PropsItemTpl()
    {
        var v = Tpl("PropsInventoryItemView").With<PropsInventoryItemView>().Pad();
        var t = v.transform;
        v.m_Toggle = Kit.Toggle(t, "toggle", null, v.OnClick);
        v.m_ToggleImage = I(v.m_Toggle.transform, "icon_selected");
        v.m_Image = I(t, "icon");
        v.m_NameText = Loc(t, "name");
        v.m_CountImage = I(t, "count").gameObject;
        v.m_CountText = L(v.m_CountImage.transform, "value");
        v.m_Exclamation = I(t, "exclamation", false).gameObject;
        Hover(v.gameObject, v.OnPointerEnter, v.OnPointerExit);
        return v;
    }

    /// <summary>The shop's cell; active in the inactive holder, as the window clones it without activating it.</summary>
    static ShopCell ShopCellTpl()
    {
        var c = Tpl("ShopCell").With<ShopCell>().Pad(); // the pad's focus: Action1 buys
        var t = c.transform;
        c.m_Texture = U(t, "preview").With<RawImage>();
        c.m_SelectButton = Kit.Toggle(t, "select");
        c.m_ToggleImage = I(c.m_SelectButton.transform, "icon");
        c.m_SelectButtonDisabled = Kit.Toggle(t, "select_disabled");
        c.m_ToggleDisableImage = I(c.m_SelectButtonDisabled.transform, "icon");
        c.m_DisableImage = I(t, "disabled", false);
        c.m_CountImage = I(t, "count", false);
        c.m_CountText = L(c.m_CountImage.transform, "value");
        c.m_PriceMoneyContainer = U(t, "price_money");
        L(c.m_PriceMoneyContainer.transform, "value");
        c.m_PriceStateContainer = U(t, "price_state_points");
        L(c.m_PriceStateContainer.transform, "value");
        c.m_BuyButton = Btn(t, "buy", "$21030", null);
        Hover(c.gameObject, c.OnPointerEnter, c.OnPointerExit);
        return c;
    }

    static NpcSaleItemView SaleItemTpl()
    {
        var v = Tpl("NpcSaleItemView").With<NpcSaleItemView>().Pad();
        var t = v.transform;
        v.m_Toggle = Kit.Toggle(t, "toggle", null, v.OnSelect);
        v.m_ToggleIcon = I(v.m_Toggle.transform, "icon_selected");
        v.m_Icon = I(t, "icon");
        v.m_NameText = Loc(t, "name");
        v.m_PriceText = L(t, "price");
        v.m_CountImage = I(t, "count").gameObject;
        v.m_CountText = L(v.m_CountImage.transform, "value");
        Btn(t, "buy", "$21030", v.OnBuyClick);
        Hover(v.gameObject, v.OnPointerEnter, v.OnPointerExit);
        return v;
    }

    /// <summary>The context menu's button: its image, mark and text, and the progress animator shown while the action runs.</summary>
    static Button ActionButtonTpl()
    {
        var b = Btn(s_Templates, "ActionButton", "", null);
        b.image = b.GetComponent<Image>();
        Effect(b.gameObject);
        b.gameObject.With<PointerEnterHandler>();
        I(b.transform, "image");
        I(b.transform, "mark");
        Kit.Animator(U(b.transform, "progress", false), "duration_multiplier:f");
        return b;
    }

    /// <summary>An NPC's bubbles: action, conversation and thoughts, each with frame, icon, negative and effects; a click on a frame calls OnClick.</summary>
    static BubbleController BubblesTpl(Transform holder)
    {
        var b = U(holder, "Bubbles", false).With<BubbleController>(x => { x.FadeTime = 0.3f; x.ShowDelay = 1f; });
        foreach (var kind in new[] { "action", "conversation", "thoughts" })
        {
            var k = U(b.transform, kind).transform;
            I(k, "frame"); I(k, "icon"); I(k, "negative");
            var e = U(k, "effect").transform;
            I(e, "forbidden", false); I(e, "interest", false);
            I(k, "interactive_effect", false);
        }
        b.m_GamepadGuide = I(b.transform, "gamepad_guide").gameObject;
        b.m_GamepadGuide.With<GamepadGuide>();
        Kit.Animator(U(b.transform, "click"), "clicked");
        var click = new EventTrigger.Entry();
        UnityEventTools.AddPersistentListener<BaseEventData>(click.callback, b.OnClick);
        b.gameObject.With<EventTrigger>().triggers.Add(click);
        return b;
    }
}

/// <summary>
/// Host-side stand-in for an animation event at the end of a state's clip (not game code): when the state is left after
/// its clip has played, Method is sent to the animator's object.
/// </summary>
public class ClipEnd : StateMachineBehaviour
{
    public string Method;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) =>
        animator.gameObject.SendMessage(Method, null, SendMessageOptions.DontRequireReceiver);
}
