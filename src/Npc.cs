/*
 * Drives one settler character through a priority-sorted queue of NPCAction entries. Update takes
 * the first entry through SetAction, walks the NavMeshAgent to a waypoint, counts down the
 * action's duration with animator, bubble and audio feedback, and then applies modifiers, crafted
 * items, callbacks and any follow-up action. Trigger callbacks and an overlap-sphere view feed
 * reactions to doors, apartments, posters, dead NPCs and police back into the same queue through
 * ApplyAction and ForceApplyAction. Which actions may run depends on time windows, per-action
 * cooldowns and the mood, patriotism and loyalty stats. Pause and Resume are reference counted,
 * and OnSave writes a fixed sequence of values that OnLoad must read back in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FullInspector;
using Newtonsoft.Json;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine;


using Object = UnityEngine.Object;

/// <summary>
/// Pointer handlers show the name label, set the cursor, select the object and lock camera dragging
/// for non-settlers. Awake registers the object with SaveLoadManager so that OnSave and OnLoad take
/// part in saving.
/// </summary>
public class Npc : BaseBehavior, IPointerDownHandler, IPointerUpHandler,
IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, SaveLoadHandler
{
    #region Animator static strings
    /// <summary>
    /// Members are cast to int and written to the Animator "state" parameter by SetAnimatorState,
    /// and that int is also saved. Inserting or reordering members therefore shifts the values that
    /// controllers and existing saves rely on. None clears state and removes any custom effect.
    /// Custom spawns the action's effect prefab and does not touch the Animator.
    /// </summary>
    public enum NPCActions
    {
        None,
        DoSomething,
        Watch,
        ReadBook,
        Sleep,
        Death,
        Visit,
        Fight,
        OpenDoor,
        CloseDoor,
        Offence,
        Kill,
        Phone,
        Eat,
        Alcohol,
        BurnLetters,
        CleanGun,
        Clean,
        Coffee,
        Cry,
        Dance,
        DialogAgressive,
        DialogCalm,
        Disease,
        Flag,
        Make,
        Paint,
        PlayViolin,
        Sing,
        SmokeCig,
        SmokeTube,
        Walk,
        Write,
        Piano,
        Joy,
        Sorrow,
        ArrestCryStand,
        ArrestCryDown,
        AddPoster,
        ChildPlay,
        Kick,
        Beating,
        Suicide,
        MakeLove,
        KillingKnife,
        Poisoning,
        KillingDeath,
        KillingKnifeDeath,
        KillingHusband,
        SleepFloor,
        Spy,
        Paint_prepare,
        Paint_main,
        Destruction_statue,
        Sculpt,
        Sculpt_alone,
        Posing,
        Flagstock,
        Flagshtok_burn,
        Begging_food,
        Fear,
        Scratch,
        Shit,
        Blast,
        Beat_wife,
        Poushen,
        Death_car,
        Suicide_gun,
        Make_potion,
        Explosion_small,
        Statue_turn,
        Cat_eat,
        Custom,
    }

    public enum NPCWalkActions
    {
        Walk,
        WalkBag
    }

    #endregion

    // View tags
    private string[] ViewTags = { "NPC", "Player", "Poster" };
    /// <summary>
    /// For each entry whose Action equals the action that just finished normally, Update invokes
    /// its Callback. Force-completed actions skip these callbacks.
    /// </summary>
    public List<CustomActionCallback> Callbacks = new List<CustomActionCallback>();

    /// <summary>
    /// What the AnimatorState param in Unity holds
    /// </summary>
    private int m_AnimatorState = (int)NPCActions.None;

    /// <summary>
    /// Range in seconds of the idle pause that follows a queued random action; x is the minimum and
    /// y the maximum passed to Random.Range. For example, (1, 10) gives a pause somewhere between 1
    /// and 10 seconds.
    /// </summary>
    static Vector2 BetweenActions = new Vector2(1, 10);

    /// <summary>
    /// Seconds a social action waits at its spot for the partner before giving up. SetAction copies
    /// it into m_SocialActionWaitTime.
    /// </summary>
    static float SocialActionWaitTime = 30;
    /// <summary>
    /// Cooldown between reactions to posters or dead NPCs. OnVisibleTarget decrements it once per
    /// visible target per frame, so with two targets in view it runs out about twice as fast.
    /// </summary>
    static float ReactionWaitTime = 30;

    // NPC can see objects withing this range
    static int ViewDistance = 3;

    // Main NPC data.
    public NPCData Data;
    /// <summary>
    /// UsualActions are copied in Start. SocialActions are added to the random pool only while the
    /// current apartment has bound NPCs.
    /// </summary>
    public NPCActionsData ActionsList;

    // Link for Bubbles.
    public Transform Anchor;

    /// <summary>
    /// ChangeMood shows this sprite as a thought bubble for a positive change and SpriteMoodBad for
    /// a negative one.
    /// </summary>
    public Sprite SpriteMoodGood;
    public Sprite SpriteMoodBad;

    /// <summary>
    /// Update and FixedUpdate do nothing unless this is set. OnRent sets it, and it is saved and
    /// restored.
    /// </summary>
    public bool Settler = false;

    /// <summary>
    /// A visible dead NPC makes nearby NPCs queue the cry action. After a load, a dead and active
    /// NPC is handed to police body removal, and skeleton looping stays off after each action ends.
    /// </summary>
    public bool Dead = false;
    public bool Arrest = false;
    /// <summary>
    /// Saved with the NPC; when it is set and the object is active after a load, police arrest is
    /// started again.
    /// </summary>
    public bool WaitArrest = false;
    /// <summary>
    /// When true, OnSave writes nothing and OnLoad reads nothing, so the flag must have the same
    /// value at save time and at load time.
    /// </summary>
    public bool NoSaveLoad = false;
    /// <summary>
    /// Start deactivates the object as its very last step when this is set, after all setup has
    /// already run.
    /// </summary>
    public bool DisableAfter = false;

    public bool _ArrestImmune = false;
    /// <summary>
    /// Plain accessor over _ArrestImmune; the value is saved and restored.
    /// </summary>
    public bool ArrestImmune {
      set { this._ArrestImmune = value; }
      get { return this._ArrestImmune; }
    }
    /// <summary>
    /// Makes Flip return early, so the sprite keeps whatever facing it has.
    /// </summary>
    public bool DontFlip = false;

    /// <summary>
    /// Created in Start; ChangeMood, ChangePatriotism and ChangeLoyalty clamp each stat to 0..100.
    /// </summary>
    public NPCStats Stats { get; private set; }

    /// <summary>
    /// Set by SetAction and reset to null when the finishing branch of Update runs; null while
    /// idle.
    /// </summary>
    public NPCAction CurrentAction { get; private set; }

    /// <summary>
    /// Is final action inited?
    /// </summary>
    bool m_ActionInited = false;

    /// <summary>
    /// The apartment trigger the NPC is standing in, set on trigger enter and cleared on exit. It
    /// is separate from apartment, which is the home.
    /// </summary>
    public Apartment CurrentApatment { get; private set; }
    /// <summary>
    /// NPC home
    /// </summary>
    public Apartment apartment { get; private set; }

    /// <summary>
    /// Target for current goal
    /// </summary>
    [HideInInspector]
    public Transform Target;

    /// <summary>
    /// This flag indicates that NPC invisible for NPC
    /// </summary>
    bool m_Silent = false;

    /// <summary>
    /// Layer 0 is Unity's Default layer and layer 2 is the built-in Ignore Raycast layer, so
    /// setting false removes the NPC from raycasts such as pointer events.
    /// </summary>
    [HideInInspector]
    private bool Interactable
    {
        get { return gameObject.layer == 0; }
        set { gameObject.layer = value ? 0 : 2; }
    }

    /// <summary>
    /// Holds the listener returned by the action's SetupAction. It is cleared in every SetAction
    /// and invoked only when an action finishes without being forced.
    /// </summary>
    [HideInInspector]
    public UnityEvent ActionCallback;
    /// <summary>
    /// Holds the caller's optional callback from the queue entry. Unlike ActionCallback, it is
    /// invoked at every action end, including forced ones.
    /// </summary>
    [HideInInspector]
    public UnityEvent CustomCallback;


    /// <summary>
    /// Filled from Job.SaleItems in Start and written and read by the save handler.
    /// </summary>
    [HideInInspector]
    public Inventory<InventoryItemBase> SaleItems = new Inventory<InventoryItemBase>();


    /// <summary>
    /// Pause nesting counter: 0 means running, each Pause adds one and each Resume subtracts one.
    /// </summary>
    int m_Paused = 0;
    /// <summary>
    /// True from a successful SetAction until the action's finishing branch runs. While it is
    /// false, Update calls FindNextAction every frame.
    /// </summary>
    bool m_Busy = false;
    /// <summary>
    /// Set by ForceActionComplete. It stops the partner wait from draining, makes the finishing
    /// branch call CancelAction instead of the callbacks, and is reset at the end.
    /// </summary>
    bool m_ForceComplete = false;
    /// <summary>
    /// Visibility value written by SetAlpha; IsVisible only checks whether it is above zero.
    /// </summary>
    float m_HiddeKoeff = 1;

    /// <summary>
    /// Keeps action, conversation and thought bubbles on even outside the spy camera view.
    /// </summary>
    public bool ForceBubbles { get; set; }

    /// <summary>
    /// Action with which this npc wait another one 
    /// </summary>
    Npc m_ActionPartner;
    /// <summary>
    /// True while this NPC stands at its spot waiting for its partner. The partner clears it once
    /// its own movement has stopped.
    /// </summary>
    bool m_WaitActionPartner = false;

    string m_Prefab;
    // This flags is set to true if this NPC in spy camera view
    bool m_InSpyCamera = false;
    /// <summary>
    /// OnTriggerStay sets both spy flags, and FixedUpdate consumes and resets them, so they only
    /// reflect the most recent physics step.
    /// </summary>
    bool m_InSpyCameraRecord = false;

    /// <summary>
    /// Animator component
    /// </summary>
    Animator m_Animator
    {
        // Searched on every access instead of being cached, so each use costs a hierarchy search.
        get { return GetComponentInChildren<Animator>(); }
    }
    /// <summary>
    /// Sknining component
    /// </summary>
    SkeletonAnimation m_SkeletonAnimator
    {
        get { return GetComponentInChildren<SkeletonAnimation>(); }
    }


    /// <summary>
    /// NavMeshAgent cache
    /// </summary>
    NavMeshAgent m_NavAgent = null;

    /// <summary>
    /// Base agent speed captured in Start. SetAction multiplies this base, not the current speed,
    /// by WalkScale, so scales never compound.
    /// </summary>
    float m_NavAgentSpeed = 0;

    private Vector3 ViewDelta
    {
        // The eye point sits one unit above the pivot. The overlap sphere and the line-of-sight
        // casts start there.
        get { return new Vector3(0, 1, 0); }
    }
    private Vector3 ViewPoint
    {
      get { return this.transform.position + ViewDelta; }
    }

    // Actions with probabilities
    List<NPCAction> m_RandomActions = new List<NPCAction>();
    /// <summary>
    /// Remaining cooldown seconds per action, decremented in every unpaused Update. An action is
    /// blocked while its value is above zero.
    /// </summary>
    Dictionary<NPCAction, float> m_CountDownActions = new Dictionary<NPCAction, float>();

    // Current action duration
    float m_CurrentActionDuration = 0;

    /// <summary>
    /// Pending actions sorted by descending Priority. The first entry is what SetAction tries, and
    /// a running action stays in the list until it finishes.
    /// </summary>
    List<QueueElement> m_ActionsQueue = new List<QueueElement>();
    /// <summary>
    /// Appended back to the main queue at the start of FindNextAction. It is used to resume an
    /// action that a poster reaction interrupted.
    /// </summary>
    List<QueueElement> m_TailQueue = new List<QueueElement>();
    /// <summary>
    /// Important actions that could not start. They return to the main queue only after a new
    /// random action has been picked.
    /// </summary>
    List<QueueElement> m_DeferredQueue = new List<QueueElement>();

    /// <summary>
    /// Countdown for the current partner wait, reset from SocialActionWaitTime in SetAction.
    /// </summary>
    float m_SocialActionWaitTime = 0;

    float m_ReactionWaitTime = 0;

    BubbleController m_Bubble;

    Transform m_GlobalWaypoints;

    /// <summary>
    /// Idle pause remaining before another random action is picked; it only counts down while the
    /// queue is empty.
    /// </summary>
    float m_BetweenActions = 0;

    /// <summary>
    /// Items the NPC carries. The first time it enters its home, they are scattered into random
    /// props there.
    /// </summary>
    Inventory<InventoryItem> m_PersonalItems = new Inventory<InventoryItem>();
    List<NPCAction> m_UsualActions = new List<NPCAction>();

    /// <summary>
    /// Custom effect instance
    /// </summary>
    GameObject CustomEffect;
    /// <summary>
    /// Directive ids already blackmailed. The set rejects duplicates, which AddBlackmailedDirective
    /// reports by returning false.
    /// </summary>
    HashSet<int> m_BlackmailedDirectives = new HashSet<int>();
    /// <summary>
    /// Door opened on trigger enter; it is closed again on trigger exit or when the object is
    /// disabled.
    /// </summary>
    Door m_CurrentDoor = null;

    public NPCType NpcType { get { return Data.Type; } }

    public Job Job { get { return Data.Job; } }

    public string DialogId { get; set; }

    /// <summary>
    /// Records the state for saving and then either spawns a custom effect or drives the Animator.
    /// For Custom, the effect prefab becomes a child whose x scale takes the sign of the animator's
    /// x scale, so it faces the same way. Any other state is pushed only when the Animator's value
    /// differs. It is also mirrored to every animator inside the searchable prop that the target
    /// belongs to.
    /// </summary>
    public void SetAnimatorState(int _state)
    {
        m_AnimatorState = _state;

        // Returning to None removes a custom effect spawned by an earlier Custom state.
        if (_state == (int)NPCActions.None && CustomEffect) {
            DestroyImmediate(CustomEffect);
        }

        if (_state == (int)NPCActions.Custom) {
            // Create custom effect
            if (CurrentAction.CustomEffect)
            {
                CustomEffect = Instantiate<GameObject>(CurrentAction.CustomEffect);
                CustomEffect.transform.SetParent(transform);
                CustomEffect.transform.localPosition = new Vector3();
                CustomEffect.transform.localRotation = Quaternion.identity;
                CustomEffect.transform.localScale = new Vector3(Math.Sign(m_Animator.transform.localScale.x), 1, 1);
            }
        }
        else
        {
            if (m_Animator && m_Animator.GetInteger("state") != _state)
            {
                m_Animator.SetInteger("state", _state);
                if (Target)
                {
                    var parent = Target;
                    // A waypoint target stands for the prop that is its parent.
                    if (Target.CompareTag("WayPoint")) { parent = Target.parent; }
                    if (parent && parent.GetComponent<SearchableProps>() != null)
                    {
                        // Start animation only if works with galstuk, book or cigaretka
                        if (_state == (int)NPCActions.None)
                        {
                            // If no more npcs are using parent WP, reset parent animator
                            var wp = parent.GetComponentsInChildren<WayPoint>().FirstOrDefault(w => w.Holder != null && w.Holder != this && !w.Holder.IsKeepGoing());
                            // Leaves the prop's animation running while another NPC holds one of
                            // its waypoints and has already arrived, meaning IsKeepGoing is false
                            // for it.
                            if (wp) { return; }
                        }
                        Animator[] anims = parent.GetComponentsInChildren<Animator>();
                        foreach (var anim in anims) { anim.SetInteger("state", _state); }
                    }
                }
            }
        }
    }
    #region Unity methods

    protected override void Awake()
    {
        base.Awake();

        // Registration makes the save system call OnSave and OnLoad for this object.
        SaveLoadManager.Handle(this);
    }

    /// <summary>
    /// Builds stats, caches the agent and its base speed, creates the bubble and fills the items.
    /// Only after that does it rent the home apartment, and as its last step it deactivates the
    /// object when DisableAfter is set.
    /// </summary>
    private void Start()
    {
        Stats = new NPCStats();

        gameObject.AddComponent<MeshSelection>();

        // Requires a scene object named GlobalWaypoints; FindWaypoint adds its children to every
        // search.
        m_GlobalWaypoints = GameObject.Find("GlobalWaypoints").transform;

        m_NavAgent = GetComponent<NavMeshAgent>();
        m_NavAgentSpeed = m_NavAgent.speed;

        if (m_SkeletonAnimator)
        {
            // Skeleton animation events start and stop keyed action audio through
            // OnAnimationEvent.
            m_SkeletonAnimator.state.Event += OnAnimationEvent;
        }

        if (Anchor == null) { Debug.LogError("Npc (" + name + ") has wrong Anchor"); }

        m_Bubble = IconsLayer.instance.CreateBubbles();
        m_Bubble.Init(this);
        var bubble_offset = new Vector3(0, 0.5f, 0);

        IconsLayer.instance.AddIcon(m_Bubble.GetComponent<RectTransform>(), Anchor, bubble_offset);
        m_Bubble.gameObject.SetActive(true);

        m_PersonalItems.Add(BalanceSingleton<GameSettings>.instance.GeneratedAllItems.Items);

        m_UsualActions.AddRange(ActionsList.UsualActions);
        // Reapplies the assigned data, which also sets DialogId to the data's default dialogue.
        ChangeNPCData(Data);

        if (Job != null)
        {
            foreach (var kvp in Job.SaleItems)
            {
                SaleItems.Add(kvp.Key);
                SaleItems.First().count = kvp.Value;
            }
        }

        if (transform.parent)
        {
            // The home is the first Apartment found under the NPC's parent.
            apartment = transform.parent.GetComponentInChildren<Apartment>();
            
            if (apartment != null)
            {
                apartment.ForceRent(this, false);
            }
        }
        
        gameObject.SetActive(!DisableAfter);
    }

    /// <summary>
    /// Hides the bubbles and closes any door still held open from OnTriggerEnter.
    /// </summary>
    void OnDisable()
    {
        m_Bubble.HideBubble();

        if (m_CurrentDoor) {
            m_CurrentDoor.Close();
            m_CurrentDoor = null;
        }
    }

    void OnEnable() { } // <- for 'disable checkbox'

    #endregion

    public string GetName()
    {
        return LC.T(Data.FirstName) + " " + LC.T(Data.LastName);
    }
    public bool IsVisible()
    {
        return m_HiddeKoeff > 0;
    }

    /// <summary>
    /// Available means not silenced, not dead, active, and with no important action anywhere in the
    /// queue. OnVisibleTarget ignores everything while the NPC is unavailable.
    /// </summary>
    public bool IsAvailable()
    {
        return !m_Silent 
            && !Dead 
            && m_ActionsQueue.FirstOrDefault(a => a.action.IsImportant()) == null 
            && gameObject.activeSelf;
    }

    /// <summary>
    /// Only furniture items match. It returns the first interest action that has a WayPoint-tagged
    /// waypoint whose parent's name equals the item's prefab name, and null otherwise.
    /// </summary>
    NPCAction GetReleatedAction(InventoryItemBase _item)
    {
        foreach (var interest in Data.Interests)
        {
            foreach (var action in interest.Actions)
            {

                if (_item is InventoryItemFurniture)
                {
                    var item = (_item as InventoryItemFurniture);
                    foreach (var waypoint in action.WayPoints)
                    {
                        if (!waypoint.CompareTag("WayPoint")) {
                            continue;
                        }

                        var parent = waypoint.transform.parent;
                        if (parent && parent.name == item.Prefab.name)
                        {
                            return action;
                        }
                    }
                }
            }
        }

        return null;
    }

    // Is Npc still moving towards his destination
    public bool IsKeepGoing()
    {
        // Returns false without an enabled agent. Otherwise the NPC counts as travelling while a
        // path is still computing or the remaining distance exceeds the stopping distance. For
        // example, with stoppingDistance 0.1, a remaining distance of 0.3 means moving and 0.05
        // means arrived. The off-mesh link correction teleports the NPC to the link's end and
        // reports true for that frame.
        if (!m_NavAgent || !m_NavAgent.enabled) { return false; }

        // Apparently there is an issue with navmesh agent, that leaves it stuck
        // on offmesh link in some cases.. Hence we check for that and correct it.
        var linkActive = m_NavAgent.isOnOffMeshLink;
        if (linkActive)
        {
            transform.position = m_NavAgent.currentOffMeshLinkData.endPos;
            m_NavAgent.CompleteOffMeshLink();
            return true;
        }

        return m_NavAgent.pathPending || m_NavAgent.remainingDistance > m_NavAgent.stoppingDistance;
    }

    // NPC thinking about smth
    public void ThoughtAbout(Sprite _sprite, bool _negative = false)
    {
        m_Bubble.ShowBubble(BubbleController.BubbleActions.Thoughts, _sprite, -2, _negative);
    }

    // Checks whether NPC have something important
    private bool CompareTime(float _start_time, float _finish_time)
    {
        // Both bounds at zero means any time. With finish at or after start, the window is
        // exclusive: for start 100 and finish 200, 150 passes and 100 fails. When finish is before
        // start, the window wraps and is inclusive: for start 79200 and finish 21600, 80000 and
        // 1000 pass but 50000 fails.
        if (_start_time == 0 && _finish_time == 0) { return true; }
        float current_time = BehaviourSingleton<TimeManager>.instance.seconds;
        if (_finish_time >= _start_time) {
            return current_time > _start_time && current_time < _finish_time;
        } else {
            return !(current_time < _start_time && current_time > _finish_time);
        }

    }
    private bool CompareTime(GameTime _start_time, GameTime _finish_time)
    {
        // If either bound is missing, the time check is skipped and the condition passes.
        if (_start_time == null || _finish_time == null) { return true; }
        return CompareTime(_start_time.seconds, _finish_time.seconds);
    }

    public static Npc[] GetAllNpcs()
    {
        // FindObjectsOfType returns only active objects, so disabled NPCs are not included.
        return Object.FindObjectsOfType<Npc>();
    }

    /// <summary>
    /// Npc can be paused several times and one resume call doesn't restore to normal state
    /// </summary>
    /// <returns>is Npc paused</returns>
    public bool IsPaused()
    {
        return m_Paused > 0;
    }

    /// <summary>
    /// Returns early before Start has cached the agent. Only the first of several nested Pause
    /// calls stops the agent, resets the animator state and zeroes the speed parameters; later
    /// calls only raise the counter.
    /// </summary>
    public void Pause()
    {
        if (m_NavAgent == null) { return; }
        if (m_Paused++ == 0)
        {
            if (m_NavAgent.isActiveAndEnabled) { m_NavAgent.Stop(); }
            SetAnimatorState((int)NPCActions.None);
            if (m_Animator)
            {
                m_Animator.SetFloat("speed", 0);
                m_Animator.SetFloat("z_normal", 0);
            }
        }
    }

    public void Resume()
    {
        if (m_NavAgent == null) { return; }
        // Each Pause needs a matching Resume. For example, two Pauses followed by one Resume leave
        // the counter at 1, so the NPC stays paused.
        if (--m_Paused == 0 && m_NavAgent.isActiveAndEnabled) { m_NavAgent.Resume(); }
    }

    // Called if added action still unstarted or completes started one
    public bool ForceActionComplete(NPCAction _action = null)
    {
        // A given action that is not the current one is only removed from the queue. Otherwise the
        // current action is cut short: its duration goes to zero and its path is cleared, so the
        // next Update runs the finishing branch and calls CancelAction. Important actions refuse
        // and return false. True means the request is satisfied, including when nothing is
        // running.
        if (_action && CurrentAction != _action)
        {
            RemoveFromQueue(_action);
            return true;
        }

        // Already complete or doesn't busy with something
        if (!CurrentAction || !m_Busy || m_ForceComplete) { return true; }
        // Try complete current action first
        if (CurrentAction.IsImportant()) { return false; }

        m_ForceComplete = true;

        // The partner is forced as well, receiving this action's social counterpart when there is
        // one so it drops the matching entry.
        if (m_ActionPartner)
        {
            // Actions without own target are useless
            if (IsValidSocial(CurrentAction)) { m_ActionPartner.ForceActionComplete((CurrentAction as NPCSocialAction).SocialAction); }
            else { m_ActionPartner.ForceActionComplete(null); }
        }

        if (m_NavAgent.isActiveAndEnabled) { m_NavAgent.ResetPath(); }
        m_CurrentActionDuration = 0;

        return true;
    }

    public void MoveOut()
    {
        if (apartment)
        {
            BehaviourSingleton<ReportChecker>.instance.CheckBlackmail(this, false, true);
            apartment.RemoveBlackmail(this);
            apartment.RemoveNpc(this);
            apartment = null;
        }

        transform.SetParent(GameObject.Find("RecentNpcs").transform, true);
    }

    /// <returns>FALSE if error occured</returns>
    public bool UpdateNavMesh()
    {

        // Sets the agent's destination to Target when Target is farther away than the stopping
        // distance. With no target, or a target that is the NPC itself, it clears the path
        // instead. It returns false only when the agent is disabled or SetDestination fails, and
        // SetAction then treats the action as unable to start.
        if (Target && Target != transform)
        {
            if ((transform.position - Target.position).magnitude > m_NavAgent.stoppingDistance)
            {
                if (!m_NavAgent.isActiveAndEnabled)
                {
                    Debug.LogError("Npc (" + name + ") has disabled NavMeshAgent!");
                    return false;
                }
                else if (!m_NavAgent.SetDestination(Target.position))
                {
                    Debug.LogError("Npc (" + name + ") SetDestination FAILED! " + CurrentAction + " has wrong waypoint [" + Target + "]!");
                    return false;
                }
            }
            else
            {
                // No need to update destination
                return true;
            }
        }
        else
        {
            if (m_NavAgent.isActiveAndEnabled) { m_NavAgent.ResetPath(); }
        }

        return true;
    }

    /// <summary>
    /// Bubble categories are on only if the spy camera overlapped during the last physics step, or
    /// if ForceBubbles is set. The flags are then reset so that OnTriggerStay must raise them
    /// again.
    /// </summary>
    void FixedUpdate()
    {
        if (Settler)
        {
            if (IsPaused()) { return; }
            m_Bubble.SetFlag(BubbleController.BubbleActions.Action, m_InSpyCamera || ForceBubbles ? 1 : 0);
            m_Bubble.SetFlag(BubbleController.BubbleActions.Conversation, m_InSpyCamera || ForceBubbles ? 1 : 0);
            m_Bubble.SetFlag(BubbleController.BubbleActions.Thoughts, m_InSpyCamera || ForceBubbles ? 1 : 0);
            m_Bubble.SetInteractive(m_InSpyCameraRecord);
            m_InSpyCamera = false;
            m_InSpyCameraRecord = false;

        }
    }

    /// <summary>
    /// Per-frame loop for settlers. When idle it calls FindNextAction. While moving it faces the
    /// travel direction. On arrival it may wait for a partner, then runs the action's duration with
    /// a one-time initialisation, and finally applies the results and resets.
    /// </summary>
    protected void Update()
    {
        if (Settler)
        {
            if (m_Animator)
            {
                // Set before the pause check, so even a paused NPC reports its agent velocity to
                // the animator.
                m_Animator.SetFloat("speed", m_NavAgent.velocity.magnitude);
                m_Animator.SetFloat("z_normal", m_NavAgent.velocity.normalized.z);
            }

            if (IsPaused()) { return; }

            BroadcastVisibleTargets();
            
            // Recount actions weights
            foreach (var action in m_CountDownActions.Keys.ToList())
            {
                // ToList copies the keys so the dictionary can be changed while looping; each
                // cooldown loses this frame's time.
                m_CountDownActions[action] -= Time.deltaTime;
            }

            if (!m_Busy)
            {
                FindNextAction();
            }
            else
            {
                // Go to next waypoint
                if (IsKeepGoing())
                {
                    UpdateFlip();
                    if (m_Animator) { m_Animator.SetInteger("walk_state", (int)CurrentAction.WalkAction); }
                }
                else
                {
                    // Partner went to us so support him 
                    if (m_ActionPartner) { m_ActionPartner.m_WaitActionPartner = false; }

                    if (m_WaitActionPartner)
                    {
                        LookAtTarget();

                        if (CurrentAction as NPCSocialAction != null) { SetAnimatorState((int)(CurrentAction as NPCSocialAction).WaitState); }
                        // Remove action if no valid partner found
                        if (!CurrentAction.IsImportant())
                        {
                            // Only non-important actions drain the wait; important ones wait
                            // without limit. On timeout, the partner is forced to drop its side
                            // and the duration is zeroed, so the next frame goes straight to the
                            // finishing branch.
                            if (m_SocialActionWaitTime > 0 && !m_ForceComplete) { m_SocialActionWaitTime -= Time.deltaTime; }
                            else
                            {
                                if (m_ActionPartner)
                                {
                                    if (IsValidSocial(CurrentAction)) { m_ActionPartner.ForceActionComplete((CurrentAction as NPCSocialAction).SocialAction); }
                                    else { m_ActionPartner.ForceActionComplete(null); }
                                    m_ActionPartner = null;
                                }

                                m_CurrentActionDuration = 0;
                                m_WaitActionPartner = false;
                            }
                        }
                    }
                    else if (m_CurrentActionDuration > 0)
                    {
                        LookAtTarget();

                        var dossier = BehaviourSingleton<Dossier>.instance.GetDossier(this);
                        // The bubble shows its forbidden and interest markers only for actions the
                        // dossier does not yet record.
                        var alreadyHasInDossier = dossier.HasAction(CurrentAction) || dossier.IsInterestInDossierAlready(CurrentAction);

                        // The first frame after arrival runs PreAction, applies looping and
                        // hiding, sets the animator state and shows the action bubble.
                        if (!m_ActionInited)
                        {
                            m_ActionInited = true;

                            CurrentAction.PreAction(this);

                            if (m_SkeletonAnimator) { m_SkeletonAnimator.loop = CurrentAction.LoopAnimation; }

                            if (CurrentAction.Hide) { SetAlpha(0); }

                            SetAnimatorState((int)CurrentAction.Action);

                            m_Bubble.ShowBubble(
                                CurrentAction.Bubble,
                                CurrentAction.GetBubbleIcon(),
                                m_CurrentActionDuration,
                                false,
                                !alreadyHasInDossier && BehaviourSingleton<Directives>.instance.IsActionForbidden(CurrentAction),
                                !alreadyHasInDossier && Data.Interests.SelectMany(i => i.Actions).Any(a => a.name == CurrentAction.name)
                           );

                            // Audio with no key for this NPC's audio tag starts here and is passed
                            // the elapsed time, duration minus remaining. For example, 10 s total
                            // with 7 s left passes 3, which matters after loading an action in
                            // progress. Keyed audio starts from skeleton events instead.
                            if (CurrentAction.Audio && string.IsNullOrEmpty(CurrentAction.Audio.GetKey(Data.AudioTag)))
                            {
                                ActionAudioPlayer.PlayActionAudio(this, CurrentAction.Audio, Data.AudioTag, 0, CurrentAction.Duration.seconds - m_CurrentActionDuration); 
                            }
                        }
                        // Checked again every frame while the action runs, not only at
                        // initialisation.
                        m_Bubble.ActionIsForbidden = !alreadyHasInDossier && BehaviourSingleton<Directives>.instance.IsActionForbidden(CurrentAction);
                        m_CurrentActionDuration -= Time.deltaTime;
                    }
                    else
                    {
                        // Items, stats, cooldown and queue removal all happen before the
                        // callbacks. A NextAction queued here therefore competes by priority with
                        // whatever remains in the queue.
                        UpdateItems();
                        ApplyStats(CurrentAction.Modifiers);

                        if (CurrentAction.Hide) { SetAlpha(1); }

                        CountDownAction(CurrentAction);

                        // Removes every queued entry equal to this action, not only the one that
                        // was running.
                        RemoveFromQueue(CurrentAction);

                        ActionAudioPlayer.StopActionAudio(this);

                        UnlockTarget();

                        m_Bubble.HideAll();

                        // A forced end calls CancelAction and skips ActionCallback, the Callbacks
                        // list and NextAction. CustomCallback below runs in both cases.
                        if (m_ForceComplete) { CurrentAction.CancelAction(this); }
                        else
                        {
                            ActionCallback.Invoke();
                            if (Callbacks != null) {
                                Callbacks.Where(c => c.Action == CurrentAction).Modify(c => c.Callback.Invoke());
                            }
                            if (CurrentAction.NextAction) { ApplyAction(CurrentAction.NextAction); }
                        }

                        if (m_SkeletonAnimator) { m_SkeletonAnimator.loop = !Dead; }
                        CustomCallback.Invoke();

                        // Resets every per-action field, so the next Update goes back to
                        // FindNextAction.
                        m_Busy = false;
                        CurrentAction = null;
                        m_ForceComplete = false;
                        m_ActionPartner = null;
                        m_WaitActionPartner = false;
                    }
                }
            }
        }
    }
    bool IsValidSocial(NPCAction _action)
    {
        // True only for a social action that names a counterpart action to force on the partner.
        return (_action as NPCSocialAction) != null && (_action as NPCSocialAction).SocialAction != null;
    }

    /// <summary>
    /// Chooses actions with random choice
    /// </summary>
    /// <returns>true if any action available</returns>
    bool RandomizeAction(NPCAction[] _actions)
    {
        // Social actions are always candidates. Other actions need a waypoint, no active cooldown
        // and passing conditions. One candidate is picked at random and queued without a target or
        // partner.
        m_RandomActions.Clear();

        foreach (var action in _actions) {

            if (action is NPCSocialAction || (FindWaypoint(action) != null && ActionIsActive(action) && CheckStats(action.Conditions)))
            {
                m_RandomActions.Add(action);
            }
        }

        if (m_RandomActions.Count > 0)
        {
            var action = m_RandomActions.RandomElement();
            AddToQueue(action, null, null);

            return true;
        }

        return false;
    }

    void FindNextAction()
    {

        // Entries parked in the tail queue return to the end of the main queue without re-sorting.
        m_ActionsQueue.AddRange(m_TailQueue);
        m_TailQueue.Clear();

        if (m_ActionsQueue.Count == 0)
        {
            // Try to do something from job's timetable
            if (Job != null && (CurrentApatment == null || CurrentApatment.Target == null))
            {
                foreach (var action in Job.Timetable)
                {
                    if (action == null) {
                        Debug.LogError("Npc (" + name + ") Timetable " + Job.Name + " has null action!");
                        continue;
                    }

                    ApplyAction(action);
                }

            }

            // During the idle pause the NPC stays in the None state and keeps facing its drift
            // direction.
            if (m_BetweenActions > 0)
            {
                m_BetweenActions -= Time.deltaTime;

                SetAnimatorState((int)NPCActions.None);
                UpdateFlip();
            }
            else
            {
                var actions = new List<NPCAction>();
                actions.AddRange(m_UsualActions);
                if (CurrentApatment && CurrentApatment.GetBoundedNpcs().Count > 0)
                {
                    actions.AddRange(ActionsList.SocialActions);
                }

                // The idle timer is rearmed only when something was queued, so a failed pick is
                // retried on the next frame.
                if (RandomizeAction(actions.ToArray()))
                {
                    m_BetweenActions = UnityEngine.Random.Range(BetweenActions.x, BetweenActions.y);
                }

                // Add deferred actions once NPC decide what to do
                m_ActionsQueue.AddRange(m_DeferredQueue);
                m_DeferredQueue.Clear();
            }
        }
        else
        {
            // Tries the highest-priority entry; SetAction removes it if it cannot start.
            SetAction(m_ActionsQueue.First());
        }
    }

    bool ActionIsActive(NPCAction _action)
    {
        // An action counts as active unless it has a cooldown entry that is still above zero.
        if (m_CountDownActions.ContainsKey(_action) && (m_CountDownActions[_action] > 0)) { return false; }
        return true;
    }

    /// <summary>
    /// Collects candidate waypoints from the home, or from the home's parent when that parent is
    /// tagged WayPoint. Without a home, it uses the partner and the partner's current apartment, or
    /// else the current apartment. Global and player waypoints are always added. Candidates whose
    /// name matches one of the action's waypoints are then passed to Misc.GetNearestValid with the
    /// NPC's position.
    /// </summary>
    public WayPoint FindWaypoint(NPCAction _action)
    {
        if (_action.WayPoints == null || _action.WayPoints.Length == 0) { return null; }

        var valid_waypoints = new List<WayPoint>();
        if (apartment != null)
        {
            if (apartment.transform.parent.CompareTag("WayPoint"))
            {
                valid_waypoints.AddRange(apartment.transform.parent.GetComponentsInChildren<WayPoint>());
            }else
            {
                valid_waypoints.AddRange(apartment.GetComponentsInChildren<WayPoint>());
            }
        }
        else if (m_ActionPartner)
        {
            valid_waypoints.AddRange(m_ActionPartner.GetComponentsInChildren<WayPoint>(true));

            // Add partner apartment
            if (m_ActionPartner.CurrentApatment)
            {
                valid_waypoints.AddRange(m_ActionPartner.CurrentApatment.GetComponentsInChildren<WayPoint>());
            }
        }
        else if (CurrentApatment != null)
        {
            valid_waypoints.AddRange(CurrentApatment.GetComponentsInChildren<WayPoint>());
        }

        valid_waypoints.AddRange(m_GlobalWaypoints.GetComponentsInChildren<WayPoint>());

        var player = GameObject.FindWithTag("Player");
        // Requires an object tagged Player; its inactive waypoints are included as well.
        valid_waypoints.AddRange(player.GetComponentsInChildren<WayPoint>(true));

        List<WayPoint> action_ways = new List<WayPoint>();

        // Create list of WayPoints
        foreach (var waypoint in _action.WayPoints)
        {
            if (waypoint == null) {
                Debug.LogError("Npc (" + name + ") Action " + _action + " has null waypoint");
                continue;
            }

            var ways = waypoint.GetComponentsInChildren<WayPoint>();
            if (ways.Length < 1)
            {
                Debug.LogError(CurrentAction + " has wrong waypoints [" + waypoint + "]!");
            }

            action_ways.AddRange(ways);
        }
        // Matching is by GameObject name, so identically named waypoints under different parents
        // are interchangeable.
        var action_waypoint = Misc.GetNearestValid(valid_waypoints.Where( w1 => action_ways.FirstOrDefault(w2 => w2.name == w1.name) != null ).ToArray(), transform.position, this);

        return action_waypoint;
    }

    public void ForceApplyActionForCallbacks(NPCAction _action) {
        // Discards the result so the call fits void-returning callback signatures.
        ForceApplyAction(_action);
    }

    public bool ForceApplyAction(NPCAction _action)
    {
        return ForceApplyAction(_action, null, null);
    }

    public bool ForceApplyAction(NPCAction _action, Transform _custom_target)
    {
        return ForceApplyAction(_action, _custom_target, null);
    }

    public bool ForceApplyAction(NPCAction _action, Transform _custom_target, Npc _partner, UnityAction _callback = null)
    {
        // Queues the action and then forces the current one to end. If the action is rejected by
        // conditions or cooldown, nothing is forced. The result is false when the action is
        // rejected or the running action is important.
        return ApplyAction(_action, _custom_target, _partner, _callback) && ForceActionComplete();
    }

    public bool ApplyAction(NPCAction _action)
    {
        return ApplyAction(_action, null, null);
    }

    public bool ApplyAction(NPCAction _action, Transform _custom_target)
    {
        return ApplyAction(_action, _custom_target, null);
    }

    public bool ApplyAction(NPCAction _action, Npc _partner)
    {
        return ApplyAction(_action, null, _partner);
    }

    public bool ApplyAction(NPCAction _action, Transform _custom_target, Npc _partner, UnityAction _callback = null)
    {
        // Both the condition check and the cooldown check must pass before the action is queued.
        if (CheckStats(_action.Conditions) && ActionIsActive(_action))
        {
            AddToQueue(_action, _custom_target, _partner, _callback);
            return true;
        }

        return false;
    }

    /// <returns>Item with such id, null if nothing was found..</returns>
    InventoryItemBase FindItem(string _id)
    {
        // Searches the inventories of the home's props first, then the items of each interest,
        // then the data's personal items, all by name. Returns null when nothing matches.
        SearchableProps[] props;
        InventoryItemBase item;
        // Find in furniture at first
        if (apartment != null)
        {
            props = apartment.GetProps();
            foreach (var p in props)
            {
                item = p.Inventory.Find(_id);
                if (item) { return item; }
            }
        }
        // Then in interests
        foreach (var intrest in Data.Interests)
        {
            bool FindByID(InventoryItem it) { return it.name == _id; }

            var FoundItem = intrest.InventoryItems.FirstOrDefault(FindByID);
            if (FoundItem) { return FoundItem; }
        }

        // Than in personal items
        var FoundPersonalItem = Data.Items.FirstOrDefault(i => i.name == _id);
        return FoundPersonalItem;
    }

    /// <summary>
    /// Adds action with necessary priority to action queue
    /// </summary>
    private void AddToQueue(NPCAction _action, Transform _custom_target, Npc _partner, UnityAction _callback = null)
    {
        if (_action == null) { return; }
        m_ActionsQueue.Add(new QueueElement(_action, _custom_target, _partner, _callback));
        // Sorts by descending priority; for example, priorities 1, 5, 3 become 5, 3, 1. List.Sort
        // is unstable, so entries with equal priority have no guaranteed order.
        m_ActionsQueue.Sort((a1, a2) => a2.action.Priority.CompareTo(a1.action.Priority));
    }

    public void RemoveFromQueue(NPCAction _action)
    {
        // Removes every entry whose action equals the given one.
        m_ActionsQueue.RemoveAll((a) => a.action.Equals(_action));
    }

    public void ClearActionsQueue()
    {
        m_ActionsQueue.Clear();
    }

    /// <summary>
    /// Marks the target waypoint as held by this NPC; SetAnimatorState reads Holder to decide
    /// whether a prop is still in use.
    /// </summary>
    void LockTarget()
    {
        if (Target) {
            var wp = Target.GetComponent<WayPoint>();
            if (wp) {
                wp.Holder = this;
            }
        }
    }

    /// <summary>
    /// Releases the hold taken by LockTarget when the action finishes.
    /// </summary>
    void UnlockTarget()
    {
        if (Target) {
            var wp = Target.GetComponent<WayPoint>();
            if (wp) {
                wp.Holder = null;
            }
        }
    }

    /// <summary>
    /// Queue entry pairing an action with an optional explicit target, partner and completion
    /// callback. Entries that carry a target or a callback are written as null in saves.
    /// </summary>
    class QueueElement
    {
        public NPCAction action;
        public Transform target;
        public UnityAction callback;
        Npc partner;

        public QueueElement(NPCAction a, Transform t, Npc p, UnityAction c)
        {
            action = a;
            target = t;
            partner = p;
            callback = c;
        }

        /// <summary>
        /// Uses the explicit partner, or else asks the action to find one. The result is written
        /// into the caller's field through ref, even when the action then rejects the pairing.
        /// </summary>
        public bool TryPartner(Npc _this, ref Npc _partner)
        {
            _partner = partner != null ? partner : action.FindPartner(_this);

            return action.TryPartner(_this, _partner);
        }
    }


    /// <summary>
    /// Clears the listeners and the animator state, then tries to start the entry: the partner must
    /// be accepted and a destination set. On success it initialises timers and speed, locks the
    /// target waypoint and attaches callbacks, and the entry stays queued until it finishes. On
    /// failure the entry is dropped, and important entries move to the deferred queue.
    /// </summary>
    void SetAction(QueueElement _element)
    {
        // Remove all subscribers to be sure
        ActionCallback.RemoveAllListeners();
        CustomCallback.RemoveAllListeners();

        SetAnimatorState((int)NPCActions.None);

        CurrentAction = _element.action;
        Target = _element.target;
        // Without an explicit target, UpdateDestination searches for a waypoint; an explicit
        // target goes straight to UpdateNavMesh.
        m_Busy = _element.TryPartner(this, ref m_ActionPartner) && 
            (Target == null ? UpdateDestination() : UpdateNavMesh());

        if (m_Busy)
        {
            // Init element
            m_CurrentActionDuration = _element.action.Duration.seconds;
            m_SocialActionWaitTime = SocialActionWaitTime;
            m_ActionInited = false;
            // For example, a base speed of 3.5 with a WalkScale of 0.5 gives 1.75.
            m_NavAgent.speed = m_NavAgentSpeed * CurrentAction.WalkScale;

            LockTarget();

            ActionCallback.AddListener(_element.action.SetupAction(this));

            if (_element.callback != null)
            {
                CustomCallback.AddListener(_element.callback);
            }
            
            // Display partner
            if (m_ActionPartner)
            {
                // While waiting for a partner, the thought bubble shows the partner's photo
                // instead of the action icon.
                m_Bubble.ShowBubble(BubbleController.BubbleActions.Thoughts, m_ActionPartner.Data.Photo, -2, false);
                m_WaitActionPartner = true;
            }
            else
            {
                m_Bubble.ShowBubble(BubbleController.BubbleActions.Thoughts, _element.action.GetBubbleIcon(), -2, false);
            }
        }
        else
        {
            m_ActionsQueue.Remove(_element);
            if (_element.action.IsImportant())
            {
                m_DeferredQueue.Add(_element);
            }
        }
    }

    public void ApplyStats(NPCActionModifier _modifier) { ApplyStats(_modifier == null ? null : new[] { _modifier }); }

    /// <summary>
    /// Only the first modifier whose Id matches this NPC's type, or None, is applied. Later matches
    /// are ignored, so the order of the array decides which one applies.
    /// </summary>
    public void ApplyStats(NPCActionModifier[] _modifiers)
    {
        if (_modifiers == null) { return; }

        foreach (var mod in _modifiers) {
            if (mod.Id == this.NpcType.Id || mod.Id == NPCType.NPCTypes.None)
            {
                ChangeMood(mod.Stats.Mood);
                ChangePatriotism(mod.Stats.Patriotism);
                ChangeLoyalty(mod.Stats.Loyalty);
                break;
            }
        }
    }

    /// <summary>
    /// Clamps to 0..100 first; for example, 95 + 10 gives 100. The sprite follows the sign of the
    /// requested change, not of the clamped result. A nonzero change pauses the NPC and resumes it
    /// after the bubble's delay plus fade time.
    /// </summary>
    public void ChangeMood(float _value)
    {
        Stats.Mood += _value;
        Stats.Mood = Mathf.Clamp(Stats.Mood, 0, 100);

        Sprite bubble_sprite = null;
        if (_value == 0) { return; }
        else {
            if (_value > 0) { bubble_sprite = SpriteMoodGood; }
            else if (_value < 0) { bubble_sprite = SpriteMoodBad; }
        }

        if (bubble_sprite)
        {
            // The delayed Resume pairs with this Pause, so pauses taken elsewhere stay in force.
            Pause();
            m_Bubble.ShowBubble(BubbleController.BubbleActions.Thoughts, bubble_sprite, m_CurrentActionDuration, false);

            // Resume after bubble shown
            System.Action resume = () => { Resume(); };

            Misc.DelayedAction(this, m_Bubble.ShowDelay + m_Bubble.FadeTime, resume, false);
        }
    }

    public void ChangePatriotism(float _value)
    {
        Stats.Patriotism += _value;
        Stats.Patriotism = Mathf.Clamp(Stats.Patriotism, 0, 100);
    }

    public void ChangeLoyalty(float _value)
    {
        Stats.Loyalty += _value;
        Stats.Loyalty = Mathf.Clamp(Stats.Loyalty, 0, 100);
    }

    /// <returns>TRUE if condition passed</returns>
    public bool CheckStats(NPCActionCondition[] _conditions)
    {
        // Passes with no conditions, or when any single applicable condition has its time window
        // and all three stat ranges satisfied. A condition applies when its Id matches this type
        // or is None. Null entries are skipped, and if no condition applies the check fails.
        if (_conditions == null || _conditions.Length == 0) { return true; }

        foreach (var condition in _conditions)
        {
            if (condition == null) { continue; }
            if (condition.Id == this.NpcType.Id || condition.Id == NPCType.NPCTypes.None)
            {
                if (CompareTime(condition.Left, condition.Right) &&
                    CompareState(Stats.Mood, condition.Mood) &&
                    CompareState(Stats.Patriotism, condition.Patriotism) &&
                    CompareState(Stats.Loyalty, condition.Loyalty))
                {
                    return true;
                }
            }
        }

        return false;
    }

    bool CompareState(float _value, Vector2 _range)
    {
        // The range is inclusive, and a zero vector means no limit. For example, (20, 60) accepts
        // 20 and 60 but rejects 61, while (0, 0) accepts any value.
        return (_range.x <= _value && _range.y >= _value) || _range.magnitude == 0;
    }

    /// <returns>Part of UpdateNavMesh. Create Target basing on CurrentAction</returns>
    bool UpdateDestination()
    {
        // Actions that need no target just clear any path and succeed. Otherwise the matching
        // waypoint becomes Target; if none is found the path is cleared and the action fails.
        if (CurrentAction.NoTarget())
        {
            UpdateNavMesh();
            return true;
        }

        var waypoint = FindWaypoint(CurrentAction);
        if (waypoint) { Target = waypoint.transform; }

        if (Target == null)
        {
            UpdateNavMesh();
            return false;
        }

        return UpdateNavMesh();
    }

    void UpdateItems()
    {
        // Adds the action's crafted items to the inventory of the prop the target belongs to, a
        // waypoint's parent or the target itself. Nothing happens when there is no such prop.
        var parent = Target;

        if (parent && parent.CompareTag("WayPoint")) { parent = Target.parent; }

        if (parent)
        {
            var props = parent.GetComponent<SearchableProps>();
            if (props != null)
            {
                if (props.Inventory != null)
                {
                    if (CurrentAction.CraftedItems != null)
                    {
                        foreach (var item in CurrentAction.CraftedItems)
                        {
                            props.Inventory.Add(item);
                        }
                    }
                }
            }
        }
    }

    public void LookAtTarget(Transform _target)
    {
        // A target to the left, with a positive x difference, gives a positive x scale; a target
        // to the right gives a negative one.
        Flip(transform.position.x - _target.position.x);
    }

    void LookAtTarget()
    {
        // Only waypoint targets are looked at, through their parent. Without a target, the NPC
        // turns to its partner.
        if (Target && Target != transform)
        {
            if (Target.CompareTag("WayPoint")) { LookAtTarget(Target.parent); }
        }
        else if (m_ActionPartner)
        {
            LookAtTarget(m_ActionPartner.transform);
        }
    }

    void UpdateFlip()
    {
        // Uses the negated velocity so that facing matches LookAtTarget's sign convention.
        Flip(-m_NavAgent.velocity.x);
    }

    void Flip(float _koeff)
    {
        // Normalises the value to ±1 and applies it as the sign of the animator's x scale while
        // keeping the magnitude; for example, -0.3 on a scale of 2 gives -2. Zero leaves the
        // facing unchanged.
        if (DontFlip) { return; }
        if (_koeff == 0) { return; }
        _koeff /= Mathf.Abs(_koeff);

        if (m_Animator)
        {
            Vector3 scale = m_Animator.transform.localScale;
            scale.x = Mathf.Abs(scale.x) * _koeff;
            m_Animator.transform.localScale = scale;
        }
    }

    public void SetAlpha(float _koeff)
    {
        // Works as on/off: any value above 0 fully shows the NPC and 0 fully hides its renderers,
        // agent, selection, bubble and raycast layer. A call repeating the current value returns
        // early.
        if (m_HiddeKoeff == _koeff) { return; }
        m_Bubble.SetVisible(_koeff > 0);
        m_NavAgent.enabled = (_koeff > 0);
        MeshRenderer[] rends = GetComponentsInChildren<MeshRenderer>();
        foreach (var rend in rends) { rend.enabled = (_koeff > 0); }

        GetComponent<MeshSelection>().enabled = (_koeff > 0);

        IconsLayer.instance.HideNpcName();

        Interactable = (_koeff > 0);

        m_HiddeKoeff = _koeff;
    }
    /// <summary>
    /// Runs dialogue script commands. "action" forces a dialogue action by EventId, "addinfo" adds
    /// an action or item to a dossier, "bubble" and "nbubble" show a thought sprite, "show" and
    /// "hide" toggle a home prop, and "fullaccess" opens the home and its doors.
    /// </summary>
    public void OnDialogCommand(string command, string[] args)
    {
        if (command == "action")
        {
            // A prop target is looked up only when there is a home and a non-empty second
            // argument. It matches either the object name or its settings name.
            var prop = apartment != null && args.Count() >= 2 ? apartment.GetComponentsInChildren<SearchableProps>()
                .FirstOrDefault(p => args[1] != string.Empty && (p.name == args[1] || p.m_Settings.name == args[1])) : null;

            ForceApplyAction(BalanceSingleton<GameSettings>.instance.m_DialogueActions.FirstOrDefault(a => a.EventId == args[0]), prop ? prop.transform : null);
        }

        else if (command == "addinfo")
        {
            var npc = this;
            var id = args[0];

            // Some dialogues need other npc to give us information
            if (args.Length == 2)
            {
                npc = GetAllNpcs().FirstOrDefault(n => n.Data.name == args[0]);
                id = args[1];
            }

            if (npc)
            {
                var action = npc.m_UsualActions.FirstOrDefault(a => a.name == id);
                var item = npc.FindItem(id);

                // Falls back to loading an asset by that id from Resources when the NPC has
                // nothing with the name.
                if (!action) { action = Resources.Load<NPCAction>(id); }
                if (!item) { item = Resources.Load<InventoryItemBase>(id); }

                if (action == null && item == null) {
                    Debug.LogError("Npc (" + gameObject.name + ") 'addinfo' has wrong info id " + id);
                }

                var dossier = BehaviourSingleton<Dossier>.instance.GetDossier(npc);

                bool update = false;
                if (action && !dossier.IsInterestInDossierAlready(action))
                {
                    BehaviourSingleton<Dossier>.instance.AddAction(npc, action);
                    update = true;
                }

                if (item && !dossier.IsInterestInDossierAlready(item))
                {
                    BehaviourSingleton<Dossier>.instance.AddItem(npc, item);
                    update = true;
                }

                // The book is notified only when something new was actually added.
                if (update) { BehaviourSingleton<Book>.instance.OnAddDossierInfo(); }
            }
            else
            {
                Debug.LogError("Npc (" + gameObject.name + ") 'addinfo' can't find npc " + args[0]);
            }
        }
        else if (command == "bubble" || command == "nbubble")
        {
            var thought_sprite = Resources.Load<Sprite>(args[0]);
            if (thought_sprite)
            {
                // "nbubble" shows the same thought bubble marked as negative.
                m_Bubble.ShowBubble(BubbleController.BubbleActions.Thoughts, thought_sprite, -2, command == "nbubble");
            }
            else {
                Debug.LogError("Npc (" + gameObject.name + ") Command: " + command + " cannot find sprite " + args[0]);
            }
        }
        else if (command == "show" || command == "hide")
        {
            var obj_name = args[0];
            // Includes inactive props so a hidden prop can be shown again.
            var gameObj = apartment.GetComponentsInChildren<SearchableProps>(true).FirstOrDefault(s => s.name == obj_name || s.m_Settings.name == obj_name);
            if (gameObj)
            {
                gameObj.gameObject.SetActive(command == "show");
            }
            else {
                Debug.LogError("Npc(" + gameObject.name + ") Command: " + command + " cannot find gameObject " + obj_name);
            }
        }
        else if (command == "fullaccess")
        {
            apartment.FullAccess = true;
            apartment.Access = true;
            apartment.Doors.Modify(d => d.FullPermission = true);
        }
    }

    void OnTriggerEnter(Collider _collider)
    {
        if (_collider.CompareTag("Door"))
        {
            // The door is opened with the NPC's current velocity.
            var door = _collider.GetComponent<Door>();
            if (door) {
                door.Open(m_NavAgent.velocity);
                m_CurrentDoor = door;
            }
        }

        if (_collider.CompareTag("Apartment"))
        {
            CurrentApatment = _collider.GetComponentInParent<Apartment>();
            // Counts this NPC on every door of the apartment; OnTriggerExit decrements the count,
            // so enter and exit must stay paired.
            CurrentApatment.Doors.Modify(d => d.Settlers++);

            if (CompareTag("NPC"))
            {
                // Scatters personal items only in the home and only if it has props. Each item is
                // removed as it is placed, which ends the loop, and later entries find the list
                // empty.
                if (CurrentApatment == apartment && m_PersonalItems.Count > 0)
                {
                    var props = apartment.GetProps();
                    if (props.Any()) {
                        while (m_PersonalItems.Count > 0) {
                            var item = m_PersonalItems.RandomElement();
                            var prop = props.RandomElement();
                            prop.Inventory.Add(item);
                            m_PersonalItems.Remove(item, false);
                        }
                    }
                }
            }
        }

        if (_collider.CompareTag("NPCSilent") && CompareTag("NPC"))
        {
            // Inside a silent zone the NPC ignores raycasts and IsAvailable reports false.
            Interactable = false;
            m_Silent = true;
        }
    }

    private bool ContainsAction(NPCAction action)
    {
        // Compares actions by reference within the main queue only.
        return m_ActionsQueue.FirstOrDefault((a) => a.action == action) != null;
    }

    public void OffencePlayer()
    {
        // Does nothing while a player penalty call is already pending.
        if (BehaviourSingleton<Police>.instance.GetCallsCount<PolicePenaltyPlayer>() > 0) { return; }

        BehaviourSingleton<MusicPlayer>.instance.PlayWarningTrack();
        BehaviourSingleton<MusicPlayer>.instance.PlayAlarm();
        ForceApplyAction(BalanceSingleton<GameSettings>.instance.m_OffenceAction);
        // The apartment's Target is read here for facing before it is cleared below.
        LookAtTarget(CurrentApatment.Target);

        BehaviourSingleton<CloseableWindowsStack>.instance.CloseAllWindows();
        BehaviourSingleton<Player>.instance.LockMovement();
        CurrentApatment.Target = null;
    }

    void OnTriggerStay(Collider _collider)
    {
        // These branches raise the spy flags that FixedUpdate reads.
        if (_collider.CompareTag("SpyCamera") || _collider.CompareTag("SpyCameraRecord") || !CompareTag("NPC"))
        {
            m_InSpyCamera = true;
            m_InSpyCameraRecord = true;
        }
        else if (_collider.CompareTag("Apartment") && CompareTag("NPC"))
        {
            // Only for owned apartments
            if (apartment != CurrentApatment || IsPaused()) { return; }

            // Do not interrupt important actions
            if (CurrentAction == null || !CurrentAction.IsImportant())
            {
                // The wait action is queued at most once while police are present, checked against
                // the main queue.
                if (CurrentApatment.PoliceHere && !ContainsAction(BalanceSingleton<GameSettings>.instance.m_WaitCops))
                {
                    ForceApplyAction(BalanceSingleton<GameSettings>.instance.m_WaitCops);
                }
            }
        }
    }

    void OnTriggerExit(Collider _collider)
    {
        if (_collider.CompareTag("Door"))
        {
            // The door is found on the collider or its parents; enter uses only the collider's own
            // object.
            var door = _collider.GetComponentInParent<Door>();
            if (door) {
                door.Close();
                m_CurrentDoor = null;
            }
        }

        if (_collider.CompareTag("Apartment"))
        {
            // Undoes the settler count added in OnTriggerEnter before forgetting the apartment.
            CurrentApatment.Doors.Modify(d => d.Settlers--);
            CurrentApatment = null;
        }

        // Leaving the silent zone restores raycasts and availability.
        if (_collider.CompareTag("NPCSilent") && CompareTag("NPC"))
        {
            Interactable = true;
            m_Silent = false;
        }
    }

    void OnVisibleTarget(Collider _collider)
    {
        // Possibly disabled
        if (!CompareTag("NPC") || !IsAvailable() || apartment == null) { return; }

        if (m_ReactionWaitTime > 0) { m_ReactionWaitTime -= Time.deltaTime; }
        else
        {
            if (_collider.CompareTag("Poster"))
            {
                var posterController = _collider.GetComponent<PosterController>();

                // Check is poster empty, to save time
                if (IsKeepGoing() && !CurrentAction.IsImportant() && !posterController.IsEmpty())
                {
                    var watch_target = Misc.GetNearestValid(_collider.GetComponentsInChildren<WayPoint>(), transform.position, this);

                    if (watch_target)
                    {
                        // Npc still tries to look at poster
                        if (ForceApplyAction(BalanceSingleton<GameSettings>.instance.m_SeeIt, watch_target.transform))
                        {
                            m_TailQueue.Add(m_ActionsQueue.FirstOrDefault(a => a.action == CurrentAction));
                        }
                        else { m_Bubble.ShowBubble(BubbleController.BubbleActions.Thoughts, posterController.Icon, -2, false); }

                        m_ReactionWaitTime = ReactionWaitTime;
                    }
                }
            }
            else if (_collider.CompareTag("NPC") && (CurrentAction == null || !CurrentAction.IsImportant()))
            {
                var npc = _collider.GetComponent<Npc>();
                if (npc.Dead)
                {
                    // Queues the cry action at the body's waypoint that Misc.GetNearestValid
                    // picks, or with no target if the body has none.
                    ForceApplyAction(BalanceSingleton<GameSettings>.instance.m_CryAction, Misc.GetNearestValid(npc.transform.GetComponentsInChildren<WayPoint>(), transform.position, this)?.transform);
                    m_ReactionWaitTime = ReactionWaitTime;
                }
            }
        }
    }

    void CountDownAction(NPCAction action)
    {
        // Starts or restarts the current action's cooldown at its CountDown seconds. For example,
        // a CountDown of 60 blocks it from random picks and ApplyAction for the next 60 unpaused
        // seconds.
        if (!m_CountDownActions.ContainsKey(CurrentAction))
        {
            m_CountDownActions.Add(CurrentAction, CurrentAction.CountDown.seconds);
        }
        else
        {
            m_CountDownActions[CurrentAction] = CurrentAction.CountDown.seconds;
        }
    }

    void OnDrawGizmos()
    {
        // Draws the velocity direction in red, the path corners in blue and the view sphere with
        // lines to seen objects in gray. It also draws one cube per queued entry, 0.15 apart:
        // green for the current action, yellow for important ones, white otherwise.
        var agent = GetComponent<NavMeshAgent>();
        if (agent.enabled)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, transform.position + agent.velocity.normalized);

            Gizmos.color = Color.blue;
            var prev_point = transform.position;
            foreach (var point in agent.path.corners)
            {
                Gizmos.DrawLine(prev_point, point);
                prev_point = point;
            }
        }

        Gizmos.color = Color.gray;
        Gizmos.DrawWireSphere(ViewPoint, ViewDistance);
        var visibleTargets = FindVisibleObjects();
        foreach (var t in visibleTargets)
        {
            Gizmos.DrawLine(ViewPoint, t.transform.position);
        }

        for (int i = 0; i < m_ActionsQueue.Count; ++i)
        {
            var action = m_ActionsQueue[i].action;
            if (action == CurrentAction) { Gizmos.color = Color.green; }
            else if (action.IsImportant()) { Gizmos.color = Color.yellow; }
            else Gizmos.color = Color.white;

            Gizmos.DrawCube(transform.position + new Vector3(0.15f * i, 0, 0), Vector3.one / 10);
        }
    }

    Collider[] FindVisibleObjects()
    {
        // Finds non-static colliders with a view tag, other than the NPC itself, that have nothing
        // solid between the eye point and their origin. Casts cover every layer except Ignore
        // Raycast, and trigger colliders do not block.
        var hits = Physics.OverlapSphere(ViewPoint, ViewDistance);
        List<Collider> viewTargets = new List<Collider>();
        
        foreach (var h in hits)
        {
            if (h.gameObject.isStatic) { continue; }
            if (h.gameObject == gameObject) { continue; }

            if (!ViewTags.Contains(h.tag)) { continue; }

            if (Physics.Linecast(ViewPoint, h.transform.position, ~Physics.IgnoreRaycastLayer, QueryTriggerInteraction.Ignore)) { continue; }

            viewTargets.Add(h);
        }

        return viewTargets.ToArray();
    }

    void BroadcastVisibleTargets()
    {
        // Filters by static flag, view tag and line of sight like FindVisibleObjects, then passes
        // each hit to OnVisibleTarget every unpaused frame.
        var hits = Physics.OverlapSphere(ViewPoint, ViewDistance);
        foreach (var h in hits)
        {
            if (h.gameObject.isStatic) { continue; }

            if (!ViewTags.Contains(h.tag)) { continue; }

            if (Physics.Linecast(ViewPoint, h.transform.position, ~Physics.IgnoreRaycastLayer, QueryTriggerInteraction.Ignore)) { continue; }

            OnVisibleTarget(h);
        }
    }

    public void ForceRent(Apartment a)
    {
        // Sets the home first, then lets the apartment record this NPC as its tenant.
        apartment = a;
        a.ForceRent(this);
    }

    public void OnRent(Apartment a)
    {
        // Turns the NPC into a settler of this apartment: it reparents, enables the agent and
        // colliders, resets rotation and queues the go-home action. It then pauses and passes
        // itself to BusLineController.Bring; this method does not resume it.
        transform.SetParent(a.transform.parent);
        apartment = a;
        Settler = true;
        GetComponent<NavMeshAgent>().enabled = true;
        var colliders = GetComponentsInChildren<Collider>();
        foreach (var col in colliders)
        {
            col.enabled = true;
        }
        transform.rotation = Quaternion.identity;

        ApplyAction(a.m_Settings.m_GoHomeAction);
        Pause();

        BusLineController.instance.Bring(this);
    }

    public bool CanClickBubble(Vector3 _pos)
    {
        // The bubble is clickable only for a current action that the dossier does not yet record
        // and that is forbidden by directives or belongs to one of the NPC's interests.
        var dossier = BehaviourSingleton<Dossier>.instance.GetDossier(this);
        return CurrentAction != null 
            && !dossier.HasAction(CurrentAction)
            && !dossier.IsInterestInDossierAlready(CurrentAction) 
            && (BehaviourSingleton<Directives>.instance.IsActionForbidden(CurrentAction)
                || Data.Interests.SelectMany(i => i.Actions).Any(a => a.Equals(CurrentAction)));
    }

    public bool OnClickBubble(Vector3 pos)
    {
        if (CanClickBubble(pos))
        {
            // Records the action in the dossier and opens the book's dossier page when the book is
            // hidden.
            BehaviourSingleton<Dossier>.instance.AddAction(this, CurrentAction);

            // It's more comfortable to return to dossier than go to directives :)
            if (!BehaviourSingleton<Book>.instance.Shown)
            {
                BehaviourSingleton<Book>.instance.OpenDossierPage();

                // If book contents are hidden - open them first
                if (InputService.IsGamepad())
                {
                    // With a gamepad, the apartment index opens one frame later, after a GUI layer
                    // has been added.
                    GuiManager.instance.IncLayer();
                    Misc.NextFrame(GuiManager.instance, () => BehaviourSingleton<Book>.instance.OnClickApartmentIndex(this));
                }
                else
                {
                    BehaviourSingleton<Book>.instance.OnClickApartmentIndex(this);
                }
            }

            return true;
        }
        return false;
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        // Only non-settlers lock camera dragging while pressed; pointer up unlocks it again.
        if (Settler)
        {
        }
        else
        {
            RTSCameraController.instance.LockDrag = true;
        }
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        if (Settler)
        {
        }
        else
        {
            RTSCameraController.instance.LockDrag = false;
        }
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        // Selects the NPC in the event system on click.
        EventSystem.current.SetSelectedGameObject(this.gameObject);
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        // Hovering shows the name label and the dialogue cursor; pointer exit restores both.
        IconsLayer.instance.ShowNpcName(this);

        GameCursors.instance.SetCursor(GameCursors.Types.Dialogue);
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        IconsLayer.instance.HideNpcName();

        GameCursors.instance.SetCursor(GameCursors.Types.Default);
    }

    public void PresentFurniture(InventoryItemFurniture item) { }

    public void PresentItem(InventoryItem item)
    {
        // Without a home the item is dropped; otherwise it goes into one random home prop.
        if (apartment == null) { return; }
        var props = apartment.GetProps();
        props.RandomElement().Inventory.Add(item);
    }

    public InventoryItemBase[] GetRequiredItems() {
        // Returns items that the usual actions expend but that no home prop inventory holds by
        // name. For example, if an action expends an item named coffee and no prop holds one,
        // coffee is returned. Without a home the result is empty.
        var items = new List<InventoryItemBase>();
        var required = new List<InventoryItemBase>();

        if (apartment)
        {
            foreach (var prop in apartment.GetProps())
            {
                items.AddRange(prop.Inventory);
            }

            // Not optimal? It's needed to avoid duplicates
            foreach (var action in m_UsualActions)
            {
                if (action.ExpendItems != null) {
                    foreach (var item in action.ExpendItems)
                    {
                        if (items.Count(i => i.name.Equals(item.name)) == 0) { required.Add(item); }
                    }
                }
            }
        }

        return required.ToArray();
    }
    public virtual void OnSaleItem(InventoryItemBase m_Item)
    {
    }

    void OnAnimationEvent(Spine.AnimationState state, int idx, Spine.Event e)
    {
        // A skeleton event named "stop" ends action audio, and an event named after the action's
        // audio key for this NPC starts it.
        if (e.Data.Name == "stop")
        {
            ActionAudioPlayer.StopActionAudio(this);
        }
        else if (CurrentAction && CurrentAction.Audio && e.Data.Name.Equals(CurrentAction.Audio.GetKey(Data.AudioTag)))
        {
            ActionAudioPlayer.PlayActionAudio(this, CurrentAction.Audio, Data.AudioTag);
        }
    }

    public bool AddBlackmailedDirective(int directive)
    {
        // Returns false when the directive was already recorded.
        return m_BlackmailedDirectives.Add(directive);
    }

    public void ChangeNPCData(NPCData newData) {

        // Removes the old data's items from the personal items, adds the new data's items and
        // resets DialogId to the new default dialogue.
        if (Data.Items != null)
        {
            Data.Items.Modify(i => m_PersonalItems.Remove(i, false));
        }

        Data = newData;

        if (Data.Items != null)
        {
            m_PersonalItems.Add(Data.Items);
        }

        DialogId = Data.defaultDialog;
    }

    public void UnscaleBubblesTime(bool value) {
        m_Bubble.UnscaledTime = value;
    }

    #region Saving
    /// <summary>
    /// Writes values in a fixed order that OnLoad reads back one for one: identity, flags, home,
    /// current action, queues, animator, skeleton, sale items, blackmail set and personal items. A
    /// change on either side must be mirrored on the other.
    /// </summary>
    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        if (NoSaveLoad) { return; }

        data.Enqueue(Data.name);
        data.Enqueue(gameObject.activeSelf);
        data.Enqueue(transform.position);
        data.Enqueue(Settler);
        data.Enqueue(Dead);
        data.Enqueue(WaitArrest);
        data.Enqueue(ArrestImmune);
        data.Enqueue(DialogId);

        data.Enqueue(apartment == null ? "null" : apartment.m_Settings.name);

        // The current action is written as "null", as "save_skipped", or as its name followed by
        // remaining duration, partner wait and wait flag. Partner, player and social actions, and
        // entries with a target or callback, cannot be rebuilt from a name and are skipped.
        if (CurrentAction == null) {
            data.Enqueue("null");
        } else {
            var queueCurrentAction = m_ActionsQueue.FirstOrDefault(e => e.action == CurrentAction);

            if (CurrentAction.NoSaveLoad || CurrentAction is NPCPlayerAction || CurrentAction is NPCSocialAction
                || m_ActionPartner != null || queueCurrentAction != null && (queueCurrentAction.target != null || queueCurrentAction.callback != null))
            {
                data.Enqueue("save_skipped");
            }
            else
            {
                data.Enqueue(CurrentAction.name);
                // Actions marked DontSaveProgress restart with their full duration after loading.
                data.Enqueue(CurrentAction.DontSaveProgress ? CurrentAction.Duration.seconds : m_CurrentActionDuration);
                data.Enqueue(m_SocialActionWaitTime);
                data.Enqueue(m_WaitActionPartner);
            }
        }

        // All three queues are written as one counted list. Entries that cannot be saved are
        // written as null placeholders so the count still matches, and on load every entry returns
        // to the main queue.
        var tempList = m_ActionsQueue.Concat(m_TailQueue).Concat(m_DeferredQueue).ToList();
        data.Enqueue(tempList.Count);
        foreach (var element in tempList)
        {
            if (element.action.NoSaveLoad || element.target != null || element.callback != null || CurrentAction == element.action && !(element.action is NPCSocialAction && IsValidSocial(element.action)) && m_ActionPartner != null)
            {
                data.Enqueue("null");
            }
            else
            {
                data.Enqueue(element.action.name);
            }
        }

        data.Enqueue(m_AnimatorState);
        // Skeleton values are written only when a SkeletonAnimation exists, and OnLoad reads them
        // under the same check.
        if (m_SkeletonAnimator != null)
        {
            data.Enqueue(m_SkeletonAnimator.loop);
            data.Enqueue(m_SkeletonAnimator.AnimationName);

            var animationTime = m_SkeletonAnimator.skeleton.Time;
            // Prefers the time of the track 0 entry over the skeleton time when one exists.
            // DontSaveProgress actions save 0 so they restart from the beginning.
            if (m_SkeletonAnimator.state != null && m_SkeletonAnimator.state.GetCurrent(0) != null) {
                animationTime = m_SkeletonAnimator.state.GetCurrent(0).Time;
            }

            data.Enqueue(CurrentAction && CurrentAction.DontSaveProgress ? 0 : animationTime);
        }

        SaleItems.OnSave(data);

        // Writes the count first, then each directive id.
        data.Enqueue(m_BlackmailedDirectives.Count);
        m_BlackmailedDirectives.Modify(d => data.Enqueue(d));

        m_PersonalItems.OnSave(data);
    }

    /// <summary>
    /// Reads in exactly the order of OnSave; each cast assumes the type that was written.
    /// </summary>
    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        if (NoSaveLoad) { return; }

        string dataName = (string)data.Dequeue();
        var newNPCData = NPCData.AllNpcData.FirstOrDefault(d => d.name == dataName);

        ChangeNPCData(newNPCData);

        gameObject.SetActive((bool)data.Dequeue());
        // Warp moves the agent directly to the saved position without pathing.
        GetComponent<NavMeshAgent>().Warp((Vector3)data.Dequeue());
        Settler = (bool)data.Dequeue();
        Dead = (bool)data.Dequeue();
        WaitArrest = (bool)data.Dequeue();
        ArrestImmune = (bool)data.Dequeue();
        DialogId = (string)data.Dequeue();

        string apartment_name = (string)data.Dequeue();
        if (apartment_name == "null")
        {
            // With no saved home, an NPC whose parent contains an apartment is moved under
            // RecentNpcs, the same parent MoveOut uses.
            if (transform.parent.GetComponentInChildren<Apartment>()) { transform.SetParent(GameObject.Find("RecentNpcs").transform, true); }
        }
        else
        {
            apartment = Apartment.GetAllApartments().FirstOrDefault(a => a.m_Settings.name == apartment_name);
            if (apartment != null)
            {
                transform.SetParent(apartment.transform.parent, true);
            }
            else { Debug.LogError("Npc (" + gameObject.name + ") cannot find apartment " + apartment_name); }
        }

        // A skipped current action leaves the animator and skeleton untouched during load.
        bool currentActionSkipped = false;
        string action_name = (string)data.Dequeue();

        m_ActionsQueue.Clear();

        if (action_name == "null")
        {
            Debug.Log("Npc (" + name + ") have no action for load");
        }
        else if (action_name == "save_skipped")
        {
            currentActionSkipped = true;
        }
        else
        {
            NPCAction action = NPCAction.AllNpcActions.FirstOrDefault(a => a.name == action_name);

            if (action == null) {
                Debug.LogError("Npc (" + name + ") cannot load action " + action_name);
            }
            else {
                // SetAction may fail here and drop the entry. The three saved timers below are
                // still read, which keeps the data aligned, and they overwrite the values
                // SetAction set.
                QueueElement element = new QueueElement(action, null, null, null);
                SetAction(element);
            }

            m_CurrentActionDuration = (float)data.Dequeue();
            m_SocialActionWaitTime = (float)data.Dequeue();
            m_WaitActionPartner = (bool)data.Dequeue();
        }

        // Restores the flattened queue into the main queue, skipping the null placeholders.
        int queueCount = (int)data.Dequeue();
        while (queueCount-- > 0) {
            string ac = (string)data.Dequeue();
            if (ac == "null") {
                Debug.Log("Npc (" + name + ") try to load wrong queue element");
                continue;
            }
            m_ActionsQueue.Add( new QueueElement( NPCAction.AllNpcActions.FirstOrDefault(a => a.name == ac), null, null, null));
        }

        int animation = (int)data.Dequeue();
        if (!currentActionSkipped) { SetAnimatorState(animation); }

        if (m_SkeletonAnimator != null)
        {
            bool loop = (bool)data.Dequeue();
            string animationName = (string)data.Dequeue();
            float time = (float)data.Dequeue();
            // Applied once a SkeletonDataSwitcher reports its data loaded, or immediately when
            // there is none. Update(time) advances the animation to the saved time.
            System.Action setAnimation = () =>
            {
                if (!currentActionSkipped)
                {
                    m_SkeletonAnimator.loop = loop;
                    m_SkeletonAnimator.AnimationName = animationName;
                    m_SkeletonAnimator.Update(time);
                }
            };

            var skeletonDataSwitcher = GetComponentInChildren<SkeletonDataSwitcher>();
            if (skeletonDataSwitcher)
            {
                skeletonDataSwitcher.onLoad += setAnimation;
            }
            else
            {
                setAnimation();
            }
        }

        SaleItems.OnLoad(data);

        m_BlackmailedDirectives.Clear();
        // Reads the count first, then that many directive ids.
        for (int count = (int)data.Dequeue(), i = 0; i < count; ++i)
        {
            m_BlackmailedDirectives.Add((int)data.Dequeue());
        }

        // Restore after load
        if (Dead && gameObject.activeSelf) {
            BehaviourSingleton<Police>.instance.StartRemoveBody(this);
        }

        if (WaitArrest && gameObject.activeSelf)
        {
            BehaviourSingleton<Police>.instance.StartArrest(this);
        }

        m_PersonalItems.OnLoad(data);
    }

    string SaveLoadHandler.HandlerID()
    {
        // Identifies this object in saves by the UID SaveLoadManager derives from the GameObject.
        return SaveLoadManager.GetUID(gameObject);
    }
    #endregion
}
