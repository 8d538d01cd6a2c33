using System;
using System.Collections.Generic;
using System.Linq;
using FullInspector;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using InspectorField = FullInspector.InspectorNameAttribute;

public class GameSettings : BalanceSingleton<GameSettings>
{
    [SerializeField]
    private Dictionary<ChaptersSettings.Chapters, int> chaptersInitialMoney;
    [SerializeField]
    private Dictionary<ChaptersSettings.Chapters, int> chaptersInitialStatePoints;
    [SerializeField]
    private Dictionary<ChaptersSettings.Chapters, int> chaptersStartMonth;
    [SerializeField]
    private Dictionary<ChaptersSettings.Chapters, int> chaptersStartDay;

    [SerializeField]
    private readonly int initalMoney = 1000;
    [SerializeField]
    private readonly int initialStatePoints = 300;

    [InspectorField("Длительность суток(мин)")] 
    public readonly float dayLenght = 3;
    [InspectorField("Час окончания дня"), Range(0, 24)] public int m_DayEndHour;
    [InspectorField("Год")] public int m_StartYear = 1984;
    [InspectorField("Месяц")][SerializeField] private int startMonth = 1;
    [InspectorField("День")][SerializeField] private int startDay = 1;
    [InspectorField("Час начала дня"), Range(0, 24)] public int m_DayStartHour = 6;
    [InspectorField("Час рассвета"), Range(0, 24)] public int m_DawnHour = 6;
    [InspectorField("Час заката"), Range(0, 24)] public int m_SundownHour = 18;
    [InspectorField("Иконка поломки")] public Image m_BrokeIcon;
    [InspectorField("WTF иконка")] public Sprite m_WTFIcon;
    public float m_WTFDelay = 10f;
    [InspectorField("Время проверки характеристики и рапорта")] public GameTime ReportCheckTime = new GameTime {seconds = 3600};
    [InspectorField("Действие проверки шантажа")] public readonly NPCCheckBlackmailAction CheckBlackmailAction;
    public readonly ShopItems m_ShopItems;
    public readonly NPCTypesSettings m_NpcTypes;
    public InventoryItemsList GeneratedAllItems;

    #region NPCActions
    [InspectorField("Действие на починку"), InspectorMargin(8), InspectorHeader("Глобальные NPCActions")]
    public NPCAction m_RepairedAction;
    [InspectorField("Осмотреть")] public NPCAction m_SeeIt;
    [InspectorField("Открыть дверь")] public NPCAction m_OpenDoorAction;
    [InspectorField("Ругаться на игрока")] public NPCAction m_OffenceAction;
    [InspectorField("Ненависть на игрока")] public NPCAction m_HatePlayer;
    [InspectorField("Экшены для диалогов")] public NPCAction[] m_DialogueActions;
    [InspectorField("Выезд из квартиры")] public NPCAction m_MoveOutAction;
    [InspectorField("Выезд из квартиры (социальный)")] public NPCAction m_MoveOutSocialAction;
    [InspectorField("Скорбь по ушедшим")] public NPCAction m_CryAction;
    [InspectorField("Ждем полицейских")] public NPCAction m_WaitCops;
    [InspectorField("Обнаружил пропажу")] public NPCAction m_SearchSomething;
    [InspectorField("Что то случилось")] public NPCAction m_What;
    #endregion

    #region NonConstants(0 - normal, 1 - easy, etc)

    [InspectorField("ТЕКУЩАЯ СЛОЖНОСТЬ"), InspectorMargin(8), InspectorHeader("NON CONSTANT(0 - normal, 1 - easy, etc)")]    public int CURRENT_MODE;
    [InspectorField("Плата за лечение"), InspectorMargin(8)]                                                                public readonly List<int> _HealthCost;
    [InspectorField("Лимит краж")]                                                                                          public readonly List<int> _StealLimit;
    [InspectorField("Коэффициент продажи")]                                                                                 public readonly List<int> _PriceCoef;
    [InspectorField("Коэффициент покупки запрещёнки")]                                                                      public readonly List<int> _ForbiddenPriceCoef;
    [InspectorField("Коэффициент продажи запрещёнки")]                                                                      public readonly List<float> _ForbiddenPriceCoefPlayer;
    [InspectorField("Награда за собранную в досье информацию")]                                                             public readonly List<int> _InfoReward;
    [InspectorField("Наказание за неверный рапорт")]                                                                        public readonly List<int> _ReportPenalty;
    [InspectorField("Награда за верный рапорт")]                                                                            public readonly List<int> _ReportAward;
    [InspectorField("Наказание за неверную характеристику")]                                                                public readonly List<int> _CharacteristicPenalty;
    [InspectorField("Награда за верную характеристику")]                                                                    public readonly List<int> _CharacteristicAward;
    [InspectorField("Коэффициент за каждую информацию в характеристике")]                                                   public readonly List<int> _CharacteristicAwardCoefficient;
    [InspectorField("Плата за шантаж")]                                                                                     public readonly List<InventoryItemMoney> _BlackmailPaidItem;

    #endregion

    [InspectorField("Open"), InspectorMargin(8), InspectorHeader("Звуки дверей")]
    public readonly ActionAudioSettings DoorOpen;
    [InspectorField("Close")]                         public readonly ActionAudioSettings DoorClose;
    [InspectorMargin(8)]                              public readonly List<DialogueVar> DialogueVariables;

    #region constant var Getters
    public float timeKoefficient => 86400f / (dayLenght * 60f);

    public float FindDialogueVar(string name)
    {
        var var = DialogueVariables.FirstOrDefault(v => v.name == name);
        return var != null ? var.GetValue() : -1f;
    }
    #endregion

    #region NonConstant var Getters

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
    public int InitalMoney => Misc.GetChapterValue(initalMoney, chaptersInitialMoney);
    public int InitialStatePoints => Misc.GetChapterValue(initialStatePoints, chaptersInitialStatePoints);
    public int StartMonth => Misc.GetChapterValue(startMonth, chaptersStartMonth);
    public int StartDay => Misc.GetChapterValue(startDay, chaptersStartDay);
    #endregion

    #region class DialogueVar
    //"Constants" in a row
    public class DialogueVar
    {
        public readonly string name;
        public readonly List<float> val;

        public float GetValue()
        {
            return val[instance.CURRENT_MODE];
        }
    }
    #endregion
}
