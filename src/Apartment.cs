/*
 * Models one apartment: its repair countdown, its roomers, the player's access to it and how its
 * props and signs are shown. UI clicks lead to TryRepair and TryRent, while Rent, ForceRent and
 * RemoveNpc change the roomer list. Each of these ends in UpdateState, which rebuilds the stripes,
 * timer, sound, dark zones and props from the repaired and rented flags. Physics triggers track
 * the player, NPCs and police inside the apartment. CheckAccess and CheckLost make roomers react
 * to what happens there. A static, number-sorted array holds all apartments so that checks can
 * span the whole building.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;
using Random = UnityEngine.Random;
using UnityEngine.EventSystems;

using Object = UnityEngine.Object;

public class Apartment : MonoBehaviour,
    IPointerDownHandler,
    IPointerUpHandler,
    IPointerClickHandler,
    IBeginDragHandler,
    IEndDragHandler,
    IDragHandler,
    IDropHandler,
    SaveLoadHandler
{
    [HideInInspector]
    public bool FullAccess = true;
    public ApartmentSettings m_Settings;
    public RentWindow m_RentWindow;
    public Image m_RentStripe;
    public Image m_RepairStripe;
    public Image m_Timer;
    public Text m_TimerText;
    public GameObject m_Blackmail;
    public GameObject m_Props;
    public SearchableProps m_OutBox;
    [HideInInspector]
    public readonly List<SearchableProps> SomethingLost = new List<SearchableProps>();
    public bool AlwaysRented;
    public bool AlwaysOpen;
    public AudioSource RepairSound;

    private List<Npc> m_Blackmails = new List<Npc>();
    private RealTime m_RepairTime = new RealTime();

    private List<Npc> m_Roomers = new List<Npc>();
    /// <summary>
    /// NPCs whose colliders are inside this apartment's trigger, added on enter and removed on
    /// exit.
    /// </summary>
    private List<Npc> m_BoundedNpcs = new List<Npc>();

    public Transform Target { get; set; }
    [HideInInspector]
    public bool Access
    {
        get { return gameObject.layer == 2; }
        // Setting true always gives layer 2, which Access reads as granted. Setting false gives
        // layer 0 only when the apartment is neither AlwaysOpen nor FullAccess; otherwise the
        // layer stays 2.
        set { gameObject.layer = !value && !AlwaysOpen && !FullAccess ? 0 : 2; }
    }

    public bool PoliceHere { get; private set; }

    public Door[] Doors { get; private set; }

    private static Apartment[] s_AllApartments;

    private void Awake()
    {
        SaveLoadManager.Handle(this);

        // Every apartment's Awake overwrites the shared array with the same scene-wide set.
        s_AllApartments = FindObjectsOfType<Apartment>();

        // Sorts ascending by m_Settings.m_Number, so GetAllApartments returns them in building
        // order.
        Array.Sort(s_AllApartments, (a1, a2) => a1.number - a2.number);
    }

    private void Start()
    {
        Doors = GetComponentsInChildren<Door>();
        m_DarkZones = GetComponentsInChildren<DarkZoneController>();

        if (m_OutBox)
        {
            m_OutBox.gameObject.SetActive(false);
        }

        UpdateState();

        // PoliceHere is cleared when the police car leaves, as well as on a Cop trigger exit.
        BehaviourSingleton<Police>.instance.PoliceCarOut += () => PoliceHere = false;
    }

    public bool IsChildrenDoor(Door _door)
    {
        foreach (var door in Doors)
            if (door == _door) return true;

        return false;
    }

    public List<Npc> GetBoundedNpcs()
    {
        // Prunes NPCs deactivated while inside, since no trigger exit reaches the list for them.
        m_BoundedNpcs.RemoveAll(n => !n.gameObject.activeSelf);

        return m_BoundedNpcs;
    }

    #region Roommates

    /// <summary>
    /// The player's own apartment and AlwaysRented ones count as rented even with no roomers.
    /// </summary>
    public bool rented => m_Roomers != null && m_Roomers.Count > 0 ||
                          BehaviourSingleton<Player>.instance.CurrentApartment == this ||
                          AlwaysRented;

    public int number
    {
        get { return m_Settings.m_Number; }
    }

    public Npc[] roomers
    {
        get { return m_Roomers.ToArray(); }
    }

    public bool IsEmpty()
    {
        return m_Roomers.Count == 0;
    }

    #endregion

    #region Repairs

    public bool CanRent()
    {
        return repaired && !rented && !repairing;
    }

    public bool IsBroken()
    {
        return !repaired && !repairing;
    }

    public void Repair(float _seconds)
    {
        // Only a broken apartment can start a repair; one already repairing or repaired is left
        // alone.
        if (!IsBroken())
            return;

        // A positive countdown makes repairing true, and Update then counts it down each frame.
        m_RepairTime.seconds = _seconds;
        m_OutBox.gameObject.SetActive(false);
        UpdateState();
    }

    #endregion

    #region Rent

    /// <summary>
    /// Each NPC is told about the apartment and raises the rent quest condition. Clearing
    /// FullAccess then makes the apartment restricted for the player.
    /// </summary>
    public void Rent(Npc[] npcs)
    {
        m_Roomers.AddRange(npcs);

        foreach (var npc in npcs)
        {
            npc.OnRent(this);
            BehaviourSingleton<QuestManager>.instance.InvokeCondition<RentApartmentCondition>(this, npc);
        }

        FullAccess = false;

        UpdateState();
    }

    public void ForceRent(Npc npc, bool moveInAction = false)
    {
        if (m_Roomers.Contains(npc)) return;

        // The NPC is re-parented next to the apartment rather than under it. m_Repaired is forced
        // true, so a force-rented apartment never shows as broken.
        npc.transform.SetParent(transform.parent);
        m_Roomers.Add(npc);
        m_Repaired = true;

        FullAccess = false;

        UpdateState();

        if (moveInAction)
        {
            BehaviourSingleton<QuestManager>.instance.InvokeCondition<RentApartmentCondition>(this, npc);
        }
    }
    
    /// <summary>
    /// Only adds to the list, with no OnRent call, quest condition or UpdateState.
    /// </summary>
    public void AddNpc(Npc npc)
    {
        m_Roomers.Add(npc);
    }

    public void RemoveNpc(Npc npc)
    {
        m_Roomers.Remove(npc);

        // AlwaysRented apartments skip eviction and the emptiness conditions entirely.
        if (AlwaysRented) return;

        // Проверка квартиры и квартир на пустоту
        if (m_Roomers.Count == 0)
        {
            // When the last roomer leaves, the props are emptied into the out box. The box is
            // shown only if that roomer died or was arrested.
            PropsOut(npc.Dead || npc.Arrest);

            BehaviourSingleton<QuestManager>.instance.InvokeCondition<ApartmentEmpty>(this);
        }

        // AlwaysRented apartments count as empty here, so the building-wide condition fires once
        // every ordinary apartment has no roomers.
        var empty = GetAllApartments().All(a => a.AlwaysRented || a.roomers.Length <= 0);
        if (empty)
        {
            BehaviourSingleton<QuestManager>.instance.InvokeCondition<ApartmentsEmpty>();
        }
    }

    public void EnableDarkzones(bool enable)
    {
        foreach (var dz in m_DarkZones)
        {
            dz.gameObject.SetActive(enable);
        }

        foreach (var npc in roomers)
        {
            // Roomers are forced to show bubbles exactly when the dark zones are hidden.
            npc.ForceBubbles = !enable;
        }
    }

    public void MoveOut()
    {
        // Several roomers: the first gets the social move-out action. One roomer: that roomer gets
        // the plain move-out action.
        if (roomers.Length > 1)
        {
            roomers.First().ForceApplyAction(BalanceSingleton<GameSettings>.instance.m_MoveOutSocialAction, null);
        }
        else if (roomers.Length == 1)
        {
            roomers.Last().ForceApplyAction(BalanceSingleton<GameSettings>.instance.m_MoveOutAction, null);
        }
        else
        {
            Debug.LogError("Apartment has no roomers");
        }
    }

    private void PropsOut(bool show_box)
    {
        var out_box = m_OutBox.GetComponent<SearchableProps>();

        out_box.Inventory.Clear();

        foreach (var box in GetProps())
        {
            // Each props inventory is copied into the out box and then cleared, so items end up
            // only in the box.
            out_box.Inventory.Add(box.Inventory.ToArray());
            box.Inventory.Clear();
        }

        BehaviourSingleton<SceneGui>.instance.ClosePropsInventory();

        BehaviourSingleton<Player>.instance.MoveFromApartment(this);

        Access = false;

        CloseDoors();

        EnableDarkzones(false);

        // Marks the apartment broken, so it needs a new repair before it can be rented again.
        m_Repaired = false;

        if (show_box)
        {
            ItemsOut();
        }

        ReleaseApartment();
    }

    private void ItemsOut()
    {
        m_OutBox.gameObject.SetActive(true);
    }

    private void ReleaseApartment()
    {
        SomethingLost.Clear();

        // Cameras with CurrentLevel() of -1 are skipped. Every other camera is removed, and its
        // returned item goes back to the player's inventory.
        var cameras = GetComponentsInChildren<CameraDeviceController>().Where(c => c.CurrentLevel() != -1);
        foreach (var camera in cameras)
        {
            BehaviourSingleton<Player>.instance.inventory.Add(camera.RemCamera(), 1);
        }

        m_Repaired = false;

        UpdateState();
    }

    #endregion

    #region Price

    public bool repaired
    {
        // Like rented, the player's current apartment and AlwaysRented ones always count as
        // repaired.
        get { return m_Repaired || BehaviourSingleton<Player>.instance.CurrentApartment == this || AlwaysRented; }
    }

    public bool repairing
    {
        // Example: with a 10-second repair started and 4 seconds left, repairing is true. Once the
        // remaining seconds reach zero or below, it becomes false.
        get { return !repaired && m_RepairTime.seconds > 0; }
    }

    public int costs
    {
        get { return this.m_Settings.m_Costs; }
    }

    #endregion

    public SearchableProps[] GetProps()
    {
        // Only SearchableProps children that also carry an ActionsList count as props.
        return GetComponentsInChildren<SearchableProps>().Where(p => p.GetComponent<ActionsList>()).ToArray();
    }

    public static Apartment[] GetAllApartments()
    {
        return s_AllApartments;
    }

    public static Npc[] GetAllRoomers()
    {
        // Distinct keeps an NPC listed in several apartments from appearing twice.
        return GetAllApartments().SelectMany(apartment => apartment.roomers).Distinct().ToArray();
    }

    private bool m_Repaired;

    public void ShowInfo()
    {
        BehaviourSingleton<SceneGui>.instance.ShowApartmentWindow(this);
    }

    #region Blackmail

    public void AddBlackmail(Npc npc)
    {
        // Refuses blackmail for an NPC who is not one of this apartment's roomers.
        if (roomers.All(n => n != npc))
        {
            Debug.LogError(npc + " doesn't live in apartment " + this);
            return;
        }

        // The same NPC may be added more than once. RemoveBlackmail with all set removes every
        // copy; otherwise it removes one.
        m_Blackmails.Add(npc);
        m_Blackmail.SetActive(true);
    }

    public void HideBlackmail()
    {
        // The sign is hidden only while exactly one blackmail entry exists.
        if (m_Blackmails.Count == 1)
            m_Blackmail.SetActive(false);
    }

    public void RemoveBlackmail(Npc npc, bool all = false)
    {
        // Nothing happens unless the NPC is both a roomer and has at least one blackmail entry.
        if (roomers.All(n => n != npc) || m_Blackmails.All(n => n != npc))
            return;

        if (all)
            m_Blackmails.RemoveAll(n => n == npc);
        else
            m_Blackmails.Remove(npc);

        m_Blackmail.SetActive(m_Blackmails.Count > 0);
    }

    #endregion

    #region Update state

    public void UpdateState()
    {
        if (m_RepairStripe)
        {
            m_RepairStripe.gameObject.SetActive(!repaired);
        }

        if (m_Timer)
        {
            m_Timer.gameObject.SetActive(repairing);
        }

        if (RepairSound)
        {
            if (repairing)
            {
                RepairSound.Play();
            }
            else
            {
                RepairSound.Stop();
            }
        }

        if (m_RentStripe)
        {
            m_RentStripe.gameObject.SetActive(repaired && !rented);
        }

        // Dark zones show only in a repaired, rented apartment; PropsOut also turns them off
        // directly.
        EnableDarkzones(repaired && rented);

        m_Props.SetActive(repaired);
    }

    #endregion

    private void Update()
    {
        if (repairing)
        {
            // Counts the repair down in real frame time.
            m_RepairTime.seconds -= Time.deltaTime;

            // The remaining time is read through the RealTime's gameTime and formatted as hours
            // and minutes.
            m_TimerText.text = Misc.FormatTimeHM(Mathf.RoundToInt(m_RepairTime.gameTime));

            // The stripe fills with the share of time left. Example: a 10 s repair with 2.5 s left
            // gives 0.25.
            m_RepairStripe.fillAmount = m_RepairTime.seconds / m_Settings.m_RepairTime.seconds;
            // The first frame the countdown crosses zero finishes the repair. It sets m_Repaired,
            // raises the repair quest condition and refreshes the visuals.
            if (!repairing)
            {
                m_Repaired = true;

                BehaviourSingleton<QuestManager>.instance.InvokeCondition<RepairApartmentCondition>(this);

                UpdateState();
            }
        }
        else if (m_RepairStripe)
        {
            m_RepairStripe.fillAmount = 1f;
        }

        CheckDoors();
    }

    private void CheckDoors()
    {
        foreach (var door in Doors)
        {
            if (door.KnockKnock)
            {
                // The knock is consumed right away, so each knock is handled in one frame only.
                door.KnockKnock = false;

                // A roomer is sent to the door only if none is already doing the open-door action.
                if (IsNpcTryOpenDoor() == false)
                {
                    var roomer = GetTheRoomerNearestToTheDoor();

                    if (roomer)
                    {
                        roomer.ForceApplyAction(BalanceSingleton<GameSettings>.instance.m_OpenDoorAction);
                    }
                }
            }
        }
    }

    private bool IsNpcTryOpenDoor()
    {
        return roomers.Any(n => n.CurrentApatment == this &&
                                n.CurrentAction == BalanceSingleton<GameSettings>.instance.m_OpenDoorAction);
    }

    private Npc GetTheRoomerNearestToTheDoor()
    {
        // Only the first door is used as the distance reference.
        var door = Doors.FirstOrDefault();
        // Candidates are available roomers inside this apartment, ordered by NpcKind and then by
        // squared distance to that door. Example: two roomers of the same kind at 3 m and 5 m give
        // 9 and 25, so the 3 m roomer wins. A roomer of a lower-ordered kind would win regardless
        // of distance.
        return door == null ? null : roomers.Where(n => n.CurrentApatment == this && n.IsAvailable())
            .OrderBy(n => n.Data.NpcKind)
            .ThenBy(n => (door.transform.position - n.transform.position).sqrMagnitude).FirstOrDefault();
    }

    #region Trigger events

    public DarkZoneController[] m_DarkZones;

    private const float m_FadeTime = 0.3f;

    private void OnTriggerEnter(Collider _col)
    {
        if (_col.CompareTag("Player"))
        {
            // The player entering makes access granted, and the stripe and timer overlays fade out
            // over 0.3 s.
            Access = true;

            if (m_RepairStripe)
            {
                m_RepairStripe.CrossFadeAlpha(0f, m_FadeTime, false);
            }

            if (m_RentStripe)
            {
                m_RentStripe.CrossFadeAlpha(0f, m_FadeTime, false);
            }

            if (m_Timer)
            {
                m_Timer.CrossFadeAlpha(0f, m_FadeTime, false);
            }

            if (m_TimerText)
            {
                m_TimerText.CrossFadeAlpha(0f, m_FadeTime, false);
            }
        }
        else if (_col.CompareTag("NPC"))
        {
            var npc = _col.GetComponent<Npc>();

            m_BoundedNpcs.Add(npc);

            // An NPC that enters and does not catch the player starts searching any lost props,
            // unless it is paused.
            if (!npc.IsPaused() && !CheckAccess())
            {
                CheckLost(npc);
            }
        }
        else if (_col.CompareTag("Cop"))
        {
            PoliceHere = true;
        }
    }

    private void OnTriggerStay(Collider _col)
    {
        if (_col.CompareTag("Player"))
        {
            // Target is refreshed every physics step while the player stays inside and cleared on
            // exit. CheckAccess uses it to tell whether the player is present.
            Target = _col.transform;
        }
        if (_col.CompareTag("NPC"))
        {
            var npc = _col.GetComponent<Npc>();
            
            if (!npc.IsPaused())
            {
                CheckAccess();
            }
        }
    }

    private void OnTriggerExit(Collider _col)
    {
        if (_col.CompareTag("Player"))
        {
            Access = false;

            if (m_RepairStripe)
            {
                m_RepairStripe.CrossFadeAlpha(1f, m_FadeTime, false);
            }

            if (m_RentStripe)
            {
                m_RentStripe.CrossFadeAlpha(1f, m_FadeTime, false);
            }

            if (m_Timer)
            {
                m_Timer.CrossFadeAlpha(1f, m_FadeTime, false);
            }

            if (m_TimerText)
            {
                m_TimerText.CrossFadeAlpha(1f, m_FadeTime, false);
            }

            Target = null;

            // On the player's exit, roomers stop hating the player: a running hate action is
            // completed, and a queued one is removed.
            foreach (var roomer in roomers)
            {
                if (BalanceSingleton<GameSettings>.instance.m_HatePlayer.Equals(roomer.CurrentAction))
                {
                    roomer.ForceActionComplete();
                }
                else
                {
                    roomer.RemoveFromQueue(BalanceSingleton<GameSettings>.instance.m_HatePlayer);
                }
            }
        }
        else if (_col.CompareTag("NPC"))
        {
            m_BoundedNpcs.Remove(_col.GetComponent<Npc>());
        }
        else if (_col.CompareTag("Cop"))
        {
            PoliceHere = false;
        }
    }

    private bool CheckAccess()
    {
        // Runs only for a restricted apartment whose access is currently granted.
        if (!FullAccess && !AlwaysOpen && Access)
        {
            if (Target)
            {
                var roomer = GetTheRoomerNearestToTheDoor();

                if (roomer)
                {
                    // A roomer who catches the player offends them, and the doors are locked.
                    roomer.OffencePlayer();
                    CloseDoors();
                }
                else if (IsNpcTryOpenDoor())
                {
                    // With no available roomer but one already opening the door, the player is
                    // dropped as target and the doors close.
                    Target = null;
                    CloseDoors();
                }

                // True means the player was handled, and OnTriggerEnter then skips CheckLost.
                return true;
            }

            CloseDoors();
        }

        return false;
    }

    private bool CheckLost(Npc npc)
    {
        if (SomethingLost.Any())
        {
            UnityAction search = null;

            // The callback passes itself as each search's completion action. Roomers therefore
            // search the lost props one after another, each at its waypoint nearest the apartment,
            // until the list is empty. It is first declared null so the lambda can refer to
            // itself.
            search = () =>
            {
                if (SomethingLost.Any())
                {
                    var searchableProps = SomethingLost.First();
                    SomethingLost.RemoveAt(0);
                    npc.ApplyAction(BalanceSingleton<GameSettings>.instance.m_SearchSomething,
                        Misc.GetNearestValid(searchableProps.GetComponentsInChildren<WayPoint>(), transform.position, npc).transform,
                        null,
                        search);
                }
            };

            // The roomer first does the m_What action, and the search chain starts when that
            // finishes.
            npc.ForceApplyAction(BalanceSingleton<GameSettings>.instance.m_What, null, null, search);

            return true;
        }

        return false;
    }

    #endregion

    public void CloseDoors()
    {
        Access = false;
        
        // The doors keep their permission only while this is the player's own apartment.
        if (!Equals(BehaviourSingleton<Player>.instance.CurrentApartment))
        {
            Misc.Modify(Doors, d => d.FullPermission = false);
        }
    }

    #region Pointer events

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        // Pointer releases that ended a drag don't open the info window.
        if (eventData.dragging) return;

        if (IsBroken() || CanRent())
        {
            ShowInfo();
        }
    }

    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
    }

    void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
    }

    void IDropHandler.OnDrop(PointerEventData eventData)
    {
    }

    #endregion

    public void TryRepair()
    {
        if (IsBroken())
        {
            // The purchase result arrives through the callback. The repair countdown starts only
            // if payment succeeded; otherwise a message is shown.
            BehaviourSingleton<Funds>.instance.BuyRepair(m_Settings.m_RepairCost, number, purchased =>
            {
                if (purchased)
                {
                    Repair(m_Settings.m_RepairTime.seconds);
                }
                else
                {
                    MessageBox.Show("$574");
                }
            });
        }
    }

    public void TryRent()
    {
        if (CanRent())
        {
            m_RentWindow.Show(this);
        }
    }

    #region Save / load

    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        Func<Npc, string> getUid = npc => SaveLoadManager.GetUID(npc.gameObject);

        // The field order here must match the Dequeue order in OnLoad exactly, because values are
        // read back by position.
        data.Enqueue(m_Repaired);
        data.Enqueue(m_RepairTime.seconds);
        data.Enqueue(FullAccess);
        data.Enqueue(PoliceHere);
        // NPCs are saved as scene UIDs and resolved back to objects on load.
        data.Enqueue(m_Blackmails.Select(n => getUid(n)).ToList());
        data.Enqueue(m_Roomers.Select(n => getUid(n)).ToList());
    }

    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        var npcs = Misc.GetAllObjectsInScene<Npc>();
        // A UID with no matching NPC in the scene resolves to null.
        Func<string, Npc> getByUid = uid => npcs.FirstOrDefault(n => SaveLoadManager.GetUID(n.gameObject) == uid);

        m_Repaired = (bool) data.Dequeue();
        m_RepairTime.seconds = (float) data.Dequeue();
        FullAccess = (bool) data.Dequeue();
        PoliceHere = (bool) data.Dequeue();

        var blackmailIds = (List<string>) data.Dequeue();
        m_Blackmails = blackmailIds.Select(uid => getByUid(uid)).ToList();

        if (m_Blackmails.Any())
        {
            m_Blackmail.SetActive(true);
        }

        var roomerIds = (List<string>) data.Dequeue();
        // The roomer list is replaced directly, without OnRent calls or quest conditions.
        m_Roomers = roomerIds.Select(uid => getByUid(uid)).ToList();

        UpdateState();
    }

    string SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject);
    }

    #endregion
}
