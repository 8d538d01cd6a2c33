/*
 * Singleton balance asset holding game-wide tuning: starting funds and calendar, day length and
 * key hours, icons, global NPC actions, shop and NPC type references, per-difficulty value lists,
 * door sounds and dialogue variables. The per-difficulty lists are read through getter properties
 * indexed by CURRENT_MODE, so each list needs an entry for every mode in use. Starting money,
 * state points, month and day pass a default and a per-chapter dictionary to Misc.GetChapterValue.
 * DialogueVar reads its values through the singleton instance, so it depends on this asset having
 * been enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FullInspector;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class GameSettings : BalanceSingleton<GameSettings>
{
    /// <summary>
    /// Per-chapter overrides; each is passed with its matching default to Misc.GetChapterValue in
    /// the getters at the end.
    /// </summary>
    [SerializeField]
    private Dictionary<ChaptersSettings.Chapters, int> chaptersInitialMoney;
    [SerializeField]
    private Dictionary<ChaptersSettings.Chapters, int> chaptersInitialStatePoints;
    [SerializeField]
    private Dictionary<ChaptersSettings.Chapters, int> chaptersStartMonth;
    [SerializeField]
    private Dictionary<ChaptersSettings.Chapters, int> chaptersStartDay;

    /// <summary>
    /// Default starting money, read through InitalMoney together with chaptersInitialMoney.
    /// </summary>
    [SerializeField]
    private readonly int initalMoney = 1000;
    [SerializeField]
    private readonly int initialStatePoints = 300;

    [InspectorName("Длительность суток(мин)")] 
    public readonly float dayLenght = 3;
    /// <summary>
    /// Range limits the inspector value to 0 through 24; nothing enforces it in code.
    /// </summary>
    [InspectorName("Час окончания дня"), Range(0, 24)] public int m_DayEndHour;
    [InspectorName("Год")] public int m_StartYear = 1984;
    [InspectorName("Месяц")][SerializeField] private int startMonth = 1;
    [InspectorName("День")][SerializeField] private int startDay = 1;
    [InspectorName("Час начала дня"), Range(0, 24)] public int m_DayStartHour = 6;
    [InspectorName("Час рассвета"), Range(0, 24)] public int m_DawnHour = 6;
    [InspectorName("Час заката"), Range(0, 24)] public int m_SundownHour = 18;
    [InspectorName("Иконка поломки")] public Image m_BrokeIcon;
    [InspectorName("WTF иконка")] public Sprite m_WTFIcon;
    public float m_WTFDelay = 10f;
    /// <summary>
    /// The default of 3600 seconds is one hour of game time.
    /// </summary>
    [InspectorName("Время проверки характеристики и рапорта")] public GameTime ReportCheckTime = new GameTime {seconds = 3600};
    [InspectorName("Действие проверки шантажа")] public readonly NPCCheckBlackmailAction CheckBlackmailAction;
    public readonly ShopItems m_ShopItems;
    public readonly NPCTypesSettings m_NpcTypes;
    public InventoryItemsList GeneratedAllItems;

    #region NPCActions
    [InspectorName("Действие на починку"), InspectorMargin(8), InspectorHeader("Глобальные NPCActions")]
    public NPCAction m_RepairedAction;
    [InspectorName("Осмотреть")] public NPCAction m_SeeIt;
    [InspectorName("Открыть дверь")] public NPCAction m_OpenDoorAction;
    [InspectorName("Ругаться на игрока")] public NPCAction m_OffenceAction;
    [InspectorName("Ненависть на игрока")] public NPCAction m_HatePlayer;
    [InspectorName("Экшены для диалогов")] public NPCAction[] m_DialogueActions;
    [InspectorName("Выезд из квартиры")] public NPCAction m_MoveOutAction;
    [InspectorName("Выезд из квартиры (социальный)")] public NPCAction m_MoveOutSocialAction;
    [InspectorName("Скорбь по ушедшим")] public NPCAction m_CryAction;
    [InspectorName("Ждем полицейских")] public NPCAction m_WaitCops;
    [InspectorName("Обнаружил пропажу")] public NPCAction m_SearchSomething;
    [InspectorName("Что то случилось")] public NPCAction m_What;
    #endregion

    #region NonConstants(0 - normal, 1 - easy, etc)

    /// <summary>
    /// Index into every per-difficulty list below; by the header, 0 is normal and 1 is easy.
    /// </summary>
    [InspectorName("ТЕКУЩАЯ СЛОЖНОСТЬ"), InspectorMargin(8), InspectorHeader("NON CONSTANT(0 - normal, 1 - easy, etc)")]     public int CURRENT_MODE;
    /// <summary>
    /// Reading HealthCost with a CURRENT_MODE past the end of this list throws
    /// ArgumentOutOfRangeException; the same holds for every list here.
    /// </summary>
    [InspectorName("Плата за лечение"), InspectorMargin(8)]                                                                 public readonly List<int> _HealthCost;
    [InspectorName("Лимит краж")]                                                                                           public readonly List<int> _StealLimit;
    [InspectorName("Коэффициент продажи")]                                                                                  public readonly List<int> _PriceCoef;
    [InspectorName("Коэффициент покупки запрещёнки")]                                                                       public readonly List<int> _ForbiddenPriceCoef;
    /// <summary>
    /// Unlike its neighbours, this list holds floats, so fractional multipliers are allowed.
    /// </summary>
    [InspectorName("Коэффициент продажи запрещёнки")]                                                                       public readonly List<float> _ForbiddenPriceCoefPlayer;
    [InspectorName("Награда за собранную в досье информацию")]                                                              public readonly List<int> _InfoReward;
    [InspectorName("Наказание за неверный рапорт")]                                                                         public readonly List<int> _ReportPenalty;
    [InspectorName("Награда за верный рапорт")]                                                                             public readonly List<int> _ReportAward;
    [InspectorName("Наказание за неверную характеристику")]                                                                 public readonly List<int> _CharacteristicPenalty;
    [InspectorName("Награда за верную характеристику")]                                                                     public readonly List<int> _CharacteristicAward;
    [InspectorName("Коэффициент за каждую информацию в характеристике")]                                                    public readonly List<int> _CharacteristicAwardCoefficient;
    [InspectorName("Плата за шантаж")]                                                                                      public readonly List<InventoryItemMoney> _BlackmailPaidItem;

    #endregion

    [InspectorName("Open"), InspectorMargin(8), InspectorHeader("Звуки дверей")]
    public readonly ActionAudioSettings DoorOpen;
    [InspectorName("Close")]                          public readonly ActionAudioSettings DoorClose;
    [InspectorMargin(8)]                              public readonly List<DialogueVar> DialogueVariables;

    #region constant var Getters
    /// <summary>
    /// Game seconds per real second. With dayLenght 3 the result is 86400 / 180 = 480.
    /// </summary>
    public float timeKoefficient => 86400f / (dayLenght * 60f);

    /// <summary>
    /// Returns the value of the first variable with a matching name, or -1 when there is none. A
    /// variable whose value is -1 looks the same as a missing one.
    /// </summary>
    public float FindDialogueVar(string name)
    {
        var variable = DialogueVariables.FirstOrDefault(v => v.name == name);
        return variable != null ? variable.GetValue() : -1f;
    }
    #endregion

    #region NonConstant var Getters

    /// <summary>
    /// For example, with CURRENT_MODE 1 this returns _HealthCost[1].
    /// </summary>
    public int HealthCost => _HealthCost[CURRENT_MODE];
    public int StealLimit => _StealLimit[CURRENT_MODE];
    public int PriceCoef => _PriceCoef[CURRENT_MODE];
    public int ForbiddenPriceCoef => _ForbiddenPriceCoef[CURRENT_MODE];
    public float ForbiddenPriceCoefPlayer => _ForbiddenPriceCoefPlayer[CURRENT_MODE];
    public int InfoReward => _InfoReward[CURRENT_MODE];
    public int ReportPenalty => _ReportPenalty[CURRENT_MODE];
    public int ReportAward => _ReportAward[CURRENT_MODE];
    public int CharacteristicPenalty => _CharacteristicPenalty[CURRENT_MODE];
    public int CharacteristicAward => _CharacteristicAward[CURRENT_MODE];
    public int CharacteristicAwardCoefficient => _CharacteristicAwardCoefficient[CURRENT_MODE];

    public InventoryItemMoney BlackmailPaidItem => _BlackmailPaidItem[CURRENT_MODE];
    /// <summary>
    /// Read by Funds.Start to seed the player's balance.
    /// </summary>
    public int InitalMoney => Misc.GetChapterValue(initalMoney, chaptersInitialMoney);
    public int InitialStatePoints => Misc.GetChapterValue(initialStatePoints, chaptersInitialStatePoints);
    public int StartMonth => Misc.GetChapterValue(startMonth, chaptersStartMonth);
    public int StartDay => Misc.GetChapterValue(startDay, chaptersStartDay);
    #endregion

    #region class DialogueVar
    //"Constants" in a row
    public class DialogueVar
    {
        /// <summary>
        /// The lookup key for FindDialogueVar; when names repeat, only the first match is used.
        /// </summary>
        public readonly string name;
        public readonly List<float> val;

        public float GetValue()
        {
            // Uses the singleton's CURRENT_MODE, so this throws if GameSettings has not yet been
            // enabled and instance is still null.
            return val[instance.CURRENT_MODE];
        }
    }
    #endregion
}
