/*
 * Controls the player character: mouse clicks and gamepad input become NavMeshAgent destinations,
 * and timed actions run when the player arrives. A click, or an Action1 press on the object
 * InteractionArea selects, is raycast into the scene. Interact or InteractWithTransform then shows
 * the available PlayerActions, starts an NPC conversation, or falls back to plain movement. A
 * chosen PlayerActionCallback calls ApplyAction, which calls Action to set the destination and
 * store m_NavFinishCallback; Update fires that on arrival, plays the animation for m_Duration,
 * then runs m_ActionCallback. CancelAction clears this chain and invokes m_CancelCallback. The
 * class also tracks which apartment the player is inside through trigger counts, counts stolen
 * items toward a police penalty, handles dialogue commands, and saves its state in a fixed queue
 * order.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Yarn.Unity;
using Yarn.Unity.Example;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using InControl;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Singleton player component that registers itself with SaveLoadManager in Awake. OnSave and
/// OnLoad must enqueue and dequeue the same fields in the same order, because the queue carries no
/// field names.
/// </summary>
public class Player : BehaviourSingleton<Player>, SaveLoadHandler
{
    /// <summary>
    /// Incremented together with Penalties whenever the steal limit is exceeded; unlike Penalties,
    /// nothing in this class ever resets it.
    /// </summary>
    public int GlobalPenalties { get; private set; }
    /// <summary>
    /// Set back to zero by the "nopenalties" dialogue command.
    /// </summary>
    public int Penalties { get; private set; }
    /// <summary>
    /// Created in Start, so it is null for any code that runs earlier.
    /// </summary>
    public Inventory<InventoryItemBase> inventory { get; private set; }
    /// <summary>
    /// Items taken as stolen during the current stay in an apartment. It is cleared when the last
    /// apartment trigger is left, and Confiscate removes these items from the inventory.
    /// </summary>
    private Inventory<InventoryItemBase> m_StealedItems = new Inventory<InventoryItemBase>();

    /// <summary>
    /// While true, the first attempt to take a stolen item only shows a message and takes nothing.
    /// The flag clears in the message box callback, so the next attempt goes through.
    /// </summary>
    private bool m_FirstSteal = true;

    public bool InApartment { get; private set; }
    public Npc Interlocutor { get; private set; }
    public Apartment CurrentApartment { get { return m_Apartment; } }

    public Sprite Avatar;

    /// <summary>
    /// When set, Move keeps the player's current z and only uses x and y from the clicked point.
    /// </summary>
    public bool FixedZ;

    public float NormalSpeed = 2.0F;
    public float RunSpeed = 4.0F;
    /// <summary>
    /// Compared against the squared distance between the old and new destination in MouseClick. A
    /// repeated click landing close to the current destination while moving switches to RunSpeed.
    /// With 1.0, a click within 1 unit of the old destination counts.
    /// </summary>
    public float RunSpeedEpsilon = 1.0F;

    public Transform Pointer;
    public Transform Anchor;

    /// <summary>
    /// Layer mask for world raycasts. LockMovement sets it to 0 while locked, so clicks hit nothing
    /// until UnlockMovement restores it.
    /// </summary>
    public LayerMask Mask;
    /// <summary>
    /// UI layers whose EventSystem raycast hits suppress world clicks and gamepad handling (see
    /// IsBlocked).
    /// </summary>
    public LayerMask BlockingMask;

    public Toggle Pause;

    public ActionAudioSettings TalkToNpcSound;

    public string AchievementThief;
    public string AchievementDeadMan;

    /// <summary>
    /// Number of Apartment trigger volumes the player currently overlaps. Entering raises it,
    /// leaving lowers it, and access is revoked only when it returns to 0.
    /// </summary>
    private int m_Rooms = 0;
    /// <summary>
    /// Seconds still to play the action animation after arrival; Update counts it down before
    /// running m_ActionCallback.
    /// </summary>
    private float m_Duration = 0.0F;
    private NavMeshAgent m_NavAgent;
    private Animator m_Animator;
    private Animator m_PointerAnim;
    private SkeletonAnimation m_Skeleton;
    /// <summary>
    /// Set by Action and run by Update once the agent reaches its destination.
    /// </summary>
    private Action m_NavFinishCallback;
    /// <summary>
    /// Runs once m_Duration has elapsed after arrival; it restores the follow-up state and fires
    /// the finish callback.
    /// </summary>
    private Action m_ActionCallback;
    /// <summary>
    /// Multicast delegate run by CancelAction. ApplyAction and TalkToNpc add to it after the
    /// destination is set.
    /// </summary>
    private Action m_CancelCallback;
    private Apartment m_Apartment;
    private bool m_Guilty = false;
    private ActivityState m_ActivityState = ActivityState.IdleOrWalk;
    private Vector3 m_MouseDownPosition;
    private Vector3 m_HitPosition;
    private int m_GlobalStealedItems = 0;
    private int m_DailyStealedItems = 0;
    /// <summary>
    /// Copy of the agent's area mask as it was at Start.
    /// </summary>
    private int m_NavAgentMask;
    private int m_Floor;
    /// <summary>
    /// Objects tagged "Floor", sorted by ascending height in Start, so an index here is a floor
    /// number for MoveToFloor and GetFloorNumber.
    /// </summary>
    private GameObject[] m_NavigationPoints;
    /// <summary>
    /// Set in the frame the stick moves the player; LateUpdate consumes it to smooth the camera
    /// once.
    /// </summary>
    private bool m_IsFollow = false;
    private bool m_ChangeFloor = false;
    /// <summary>
    /// Tracks a held left trigger so the floor selector opens once per press and closes on release.
    /// </summary>
    private bool m_LeftTriggerPressed = false;
    private Camera m_MainCamera;
    /// <summary>
    /// Animator update modes saved by TimePause and restored by TimeUnpause.
    /// </summary>
    private AnimatorUpdateMode m_NpcUpdateModeTmp;
    private AnimatorUpdateMode m_PlayerUpdateModeTmp;
    /// <summary>
    /// Target of the current action. TakeItem reads it to find the searched SearchableProps, and
    /// CancelAction clears it.
    /// </summary>
    private Transform m_LastTarget = null;
    /// <summary>
    /// Nesting count behind IsLocked. Each LockMovement must be matched by one UnlockMovement.
    /// </summary>
    private int m_MovementLocksCount = 0;
    /// <summary>
    /// Mask value saved by the first LockMovement and restored when the last lock is released.
    /// </summary>
    private int m_MaskTmp;
    /// <summary>
    /// True while a MoveToFloor walk is in progress. It stops the Teleport trigger from reopening
    /// the floor selector, and LateUpdate clears it on arrival.
    /// </summary>
    public bool m_IsMovingOnFloor = false;

    /// <summary>
    /// Update writes the cast int value to the Animator's "state" parameter every frame, so member
    /// order must match the animator's integer states.
    /// </summary>
    public enum ActivityState
    {
        IdleOrWalk, SpyPeep, Search, KnockKnock, Beating, Killing, Poisoning, InstallingCamera,
        Seat, KillingDart, KillingKnife, DeathBomb, DoorOpen, Potion
    }

    /// <summary>
    /// Caches Camera.main. Unity's null check on a destroyed camera makes it look the camera up
    /// again.
    /// </summary>
    private Camera GetMainCamera()
    {
        if (!m_MainCamera)
        {
            m_MainCamera = Camera.main;
        }

        return m_MainCamera;
    }

    private void Awake()
    {
        SaveLoadManager.Handle(this);
    }
    /// <summary>
    /// Used only as the sort comparison in Start. CaseInsensitiveComparer only changes how strings
    /// compare; the boxed floats are compared by value, which orders objects by ascending y.
    /// </summary>
    public int YComparer(GameObject _a, GameObject _b)
    {
        float a = _a.transform.position.y;
        float b = _b.transform.position.y;

        return CaseInsensitiveComparer.Default.Compare(a, b);
    }
    /// <summary>
    /// Sets up components, the inventory and its add hook, the sorted floor points and event
    /// subscriptions. Many other methods assume these exist.
    /// </summary>
    void Start()
    {
        inventory = new Inventory<InventoryItemBase>();
        m_NavAgent = gameObject.GetComponent<NavMeshAgent>();
        m_NavAgentMask = m_NavAgent.areaMask;
        m_Animator = GetComponentInChildren<Animator>();
        m_Skeleton = GetComponentInChildren<SkeletonAnimation>();

        if (Pointer)
        {
            m_PointerAnim = Pointer.GetComponent<Animator>();
        }

        // Every item added runs the quest condition. Money items are also removed after a 0.5
        // second delay and their Nominal is credited as blackmail money, so money never stays in
        // the inventory.
        inventory.ItemAddedEvent += delegate (InventoryItemBase item)
        {
            if (item is InventoryItemMoney)
            {
                // debrect money
                Misc.DelayedAction(this, 0.5F, delegate ()
                {
                    inventory.Remove(item, false);
                    Funds.instance.AddBlackmailMoney((item as InventoryItemMoney).Nominal);
                }, true);
            }

            // trigger quest condition
            QuestManager.instance.InvokeCondition<GetToInventoryObjectCondition>(item);
        };

        m_NavigationPoints = GameObject.FindGameObjectsWithTag("Floor");
        Array.Sort(m_NavigationPoints, YComparer);

        // Paired with the unsubscribe in OnDestroy, so dialogue commands stop reaching a destroyed
        // player.
        ExampleDialogueUI.CommandEvent += OnDialogCommand;

        // Resets the per-day steal count at each day start; the global count is untouched.
        TimeManager.instance.DayStartedEvent += delegate (int time)
        {
            m_DailyStealedItems = 0;
        };
    }

    void OnDestroy()
    {
        ExampleDialogueUI.CommandEvent -= OnDialogCommand;
    }

    /// <summary>
    /// Moves one unit of an item into the inventory and, if it counts as stolen, tracks the theft.
    /// Each new stolen item raises both the daily and the global count. When their product exceeds
    /// StealLimit, the player gets a penalty and the police are started. Example: with StealLimit
    /// 5, daily 2 and global 3 gives 6 &gt; 5, which triggers the penalty; both counts then return
    /// to 0.
    /// </summary>
    public void TakeItem(InventoryItemBase item)
    {
        bool stolen = IsItemStolen(item);

        
        // Only the very first stolen take is blocked; legal takes pass through even while the flag
        // is set.
        if (m_FirstSteal)
        {
            if (stolen)
            {
                MessageBox.Show("$9141", () => { m_FirstSteal = false; });
                return;
            }
        }

        // The source loses one unit before the inventory gains one, whether or not the item is
        // stolen.
        item.RemCount(1);
        inventory.Add(item, 1);

        if (stolen && !item.IgnoreSteal)
        {
            // An item already in m_StealedItems is still taken, but it returns here without adding
            // to the counters, so repeated takes of the same item object do not move toward the
            // limit.
            if (!m_StealedItems.Contains(item))
            {
                m_StealedItems.Add(item);
            }
            else
            {
                return;
            }

            ++m_GlobalStealedItems;
            ++m_DailyStealedItems;

            // Relies on m_LastTarget still being the props being searched, as set by Action. It
            // records the props in the apartment's SomethingLost list once.
            SearchableProps props = m_LastTarget.GetComponent<SearchableProps>();
            if (!m_Apartment.SomethingLost.Contains(props)) m_Apartment.SomethingLost.Add(props);

            if (m_DailyStealedItems * m_GlobalStealedItems > BalanceSingleton<GameSettings>.instance.StealLimit)
            {
                // Penalty path: open windows close, both penalty counters rise, steal counts and
                // the lost list reset, and then the achievement, police and alarm are started for
                // this apartment.
                CloseableWindowsStack.instance.CloseAllWindows();

                ++GlobalPenalties;
                ++Penalties;

                m_GlobalStealedItems = 0;
                m_DailyStealedItems = 0;

                m_Apartment.SomethingLost.Clear();

                ServicesController.UnlockAchievement(AchievementThief);
                Police.instance.StartPenaltyPlayer(m_Apartment);
                MusicPlayer.instance.PlayAlarm();
            }
        }
    }

    /// <summary>
    /// Removes every item object taken as stolen during the current apartment stay from the
    /// inventory, then forgets them. It runs on the "confiscate" dialogue command.
    /// </summary>
    private void Confiscate()
    {
        foreach(var item in m_StealedItems)
        {
            inventory.Remove(item, false);
        }

        m_StealedItems.Clear();
    }

    /// <summary>
    /// An item counts as stolen only inside an apartment that is not AlwaysOpen, and only if its
    /// Price is above 0. Free items and items outside apartments are never stolen.
    /// </summary>
    public bool IsItemStolen(InventoryItemBase item)
    {
        return m_Apartment && !m_Apartment.AlwaysOpen && item.Price > 0;
    }

    /// <summary>
    /// True outside any apartment or inside an AlwaysOpen one, the same cases where IsItemStolen
    /// returns false for every item.
    /// </summary>
    public bool CanTakeAll()
    {
        return m_Apartment == null || m_Apartment.AlwaysOpen;
    }

    /// <summary>
    /// Stops movement and drops the pending arrival callback. The agent call is guarded because
    /// ResetPath needs an enabled agent.
    /// </summary>
    private void ResetPath()
    {
        m_ActivityState = ActivityState.IdleOrWalk;

        if (m_NavAgent.enabled)
        {
            m_NavAgent.ResetPath();
        }

        m_NavFinishCallback = null;
    }

    /// <summary>
    /// NavigationMask is a NavMesh area index, and this sets that area's bit in the agent mask.
    /// Example: index 3 sets bit value 8, letting the agent path through that door's area. Index 0
    /// is skipped.
    /// </summary>
    public void AccessDoor(Door door)
    {
        if (door && door.NavigationMask > 0)
        {
            m_NavAgent.areaMask |= 1 << door.NavigationMask;
        }
    }

    /// <summary>
    /// Clears the door's area bit so paths can no longer cross it, and hides the actions menu,
    /// which may list actions behind that door.
    /// </summary>
    public void DenyDoor(Door door)
    {
        if (door && door.NavigationMask > 0)
        {
            m_NavAgent.areaMask &= ~(1 << door.NavigationMask);
            PlayerActionsUI.instance.Hide();
        }
    }

    /// <summary>
    /// Door triggers open the door along the agent's current velocity. Apartment triggers raise
    /// m_Rooms, record the apartment and give its door full permission. A Teleport trigger opens
    /// the floor selector unless a floor move is already running.
    /// </summary>
    private void OnTriggerEnter(Collider _collider)
    {
        if (_collider.CompareTag("Door"))
        {
            Door door = _collider.GetComponent<Door>();

            if (door)
            {
                door.Open(m_NavAgent.velocity);
            }
        }
        else if (_collider.CompareTag("Apartment"))
        {
            if (++m_Rooms > 0)
            {
                m_Apartment = _collider.GetComponentInParent<Apartment>();

                Door door = _collider.GetComponentInChildren<Door>();

                if (door)
                {
                    door.FullPermission = true;
                }
            }
        }
        else if (_collider.CompareTag("NPC"))
        {
        }
        else if (_collider.CompareTag("Teleport") && !m_IsMovingOnFloor)
        {
            FloorSelector.instance.Show();
        }
    }

    private void Guilty()
    {
        if (m_Guilty)
        {
        }
    }

    /// <summary>
    /// Revokes the door's permission only when the player is outside all apartment volumes.
    /// </summary>
    private void CloseDoor(Door door)
    {
        if (door && m_Rooms == 0)
        {
            door.FullPermission = false;
        }
    }

    /// <summary>
    /// Leaving a door trigger closes the door and, when the player is in no apartment, resets that
    /// apartment's access flags and target. Leaving the last apartment volume also clears
    /// m_Apartment, refreshes the apartment's state and forgets stolen items.
    /// </summary>
    private void OnTriggerExit(Collider _collider)
    {
        if (_collider.CompareTag("Door"))
        {
            Door door = _collider.GetComponentInParent<Door>();

            if (door)
            {
                door.Close();
                CloseDoor(door);
            }

            if ( m_Rooms == 0)
            {
                Apartment apartment = door.GetComponentInParent<Apartment>();

                apartment.FullAccess = false;
                apartment.Access = false;
                apartment.Target = null;
            }
        }
        else if (_collider.CompareTag("Apartment"))
        {
            if (--m_Rooms == 0)
            {
                CloseDoor(_collider.GetComponentInChildren<Door>());

                // Kept in a local because m_Apartment is cleared before the old apartment's flags
                // are reset.
                Apartment prevApartment = m_Apartment;

                m_Apartment = null;
                
                prevApartment.FullAccess = false;
                prevApartment.Access = false;
                prevApartment.UpdateState();

                // After this, Confiscate can no longer reach items stolen during the stay that
                // just ended.
                m_StealedItems.Clear();
            }
        }
    }

    /// <summary>
    /// Mouse ray that ignores trigger colliders, unlike LeftRaycast.
    /// </summary>
    private bool RightRaycast(out RaycastHit _hit)
    {
        Ray ray = GetMainCamera().ScreenPointToRay(Input.mousePosition);

        if (Physics.Raycast(ray, out _hit, Mathf.Infinity, Mask.value, QueryTriggerInteraction.Ignore))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Projects a world point to the screen and casts the camera ray back through it, so a gamepad
    /// selection hits the same first collider a mouse click on that spot would.
    /// </summary>
    private bool InteractRaycast(out RaycastHit _hit, Vector3 _pos)
    {
        Vector3 screenPos = GetMainCamera().WorldToScreenPoint(_pos);
        Ray ray = GetMainCamera().ScreenPointToRay(screenPos);

        if (Physics.Raycast(ray, out _hit, Mathf.Infinity, Mask.value))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Mouse ray used for clicks, with the project's default trigger handling.
    /// </summary>
    private bool LeftRaycast(out RaycastHit _hit)
    {
        Ray ray = GetMainCamera().ScreenPointToRay(Input.mousePosition);

        if (Physics.Raycast(ray, out _hit, Mathf.Infinity, Mask.value))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns true when any UI element under the mouse sits on a BlockingMask layer. With the
    /// cursor disabled for gamepad play, the UI is never treated as blocking.
    /// </summary>
    private bool IsBlocked()
    {
        if (CursorLocker.instance.CursorDisabled)
        {
            return false;
        }

        PointerEventData pointerData = new PointerEventData(EventSystem.current);
        pointerData.position = Input.mousePosition;

        List<RaycastResult> hits = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, hits);

        foreach (RaycastResult element in hits)
        {
            // The shift binds tighter than the bitwise AND, so this tests the element's layer bit
            // in the mask. Example: layer 5 blocks when mask bit 32 is set.
            if ((1 << element.gameObject.layer & BlockingMask.value) != 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Picks the reachable WayPoint child nearest the player, or the object itself when none is
    /// valid for the agent's area mask. With a name, inactive waypoints are searched too and
    /// narrowed to that name, but only if one matches; otherwise all found waypoints stay
    /// candidates.
    /// </summary>
    private Transform NearestWaypoint(Transform _obj, string _waypoint_name = null)
    {
        WayPoint[] waypoints = _obj.GetComponentsInChildren<WayPoint>();
        Func<WayPoint, bool> waypoint_predicate = wp => wp.name == _waypoint_name;

        if (!string.IsNullOrEmpty(_waypoint_name))
        {
            waypoints = _obj.GetComponentsInChildren<WayPoint>(true);

            if (waypoints.Any(waypoint_predicate))
            {
                waypoints = waypoints.Where(waypoint_predicate).ToArray();
            }
        }

        WayPoint nearest = Misc.GetNearestValid(waypoints, transform.position, m_NavAgent.areaMask);

        return nearest != null ? nearest.transform : _obj;
    }

    /// <summary>
    /// Opens a conversation with an NPC. It closes windows, faces the NPC, fixes the camera on
    /// Anchor and takes a movement lock; SetupDialogue's completion undoes the camera lock and the
    /// movement lock. An empty id falls back to the NPC's default dialogue. The NPC receives
    /// dialogue commands until the conversation ends.
    /// </summary>
    public void StartDialogue(string _id, Npc _npc, Action _complete = null)
    {
        CloseableWindowsStack.instance.CloseAllWindows();
        FloorSelector.instance.Hide(false);
        RotateToTarget(_npc.transform);
        m_ActivityState = ActivityState.IdleOrWalk;
        RTSCameraController.instance.SetTarget(Anchor);
        RTSCameraController.instance.LockDrag = true;
        LockMovement();
        QuestManager.instance.InvokeCondition<TalkNpcCondition>(_npc, TalkNpcCondition.TalkType.BeginDialog);

        SceneGui.instance.ClosePropsInventory();
        _npc.Pause();

        if (_npc.CompareTag("NPC"))
        {
            _npc.LookAtTarget(transform);
            ActionAudioPlayer.PlayActionAudio(_npc, TalkToNpcSound, _npc.Data.AudioTag);
        }

        // Passes true when the NPC stands to the right of the player, for the dialogue UI layout.
        DialogueRunner.instance.dialogueUI.SendMessage("SetOrientation", _npc.transform.position.x > transform.position.x);
        DialogueRunner.instance.dialogueUI.SendMessage("SetAvatar", _npc.Data.Photo);

        // Default dialog from npc data
        if (_id == string.Empty)
        {
            _id = _npc.Data.defaultDialog;
        }

        Interlocutor = _npc;
        ExampleDialogueUI.CommandEvent += _npc.OnDialogCommand;

        SetupDialogue(_id, _npc, _complete);
    }

    /// <summary>
    /// Switches the NPC's and player's animation to unscaled time so they keep animating, ramps the
    /// vignette from 1 to 5, and pauses the TimeManager only on the final step. Example: at t = 5,
    /// chromatic aberration is 15.
    /// </summary>
    private void TimePause(Npc _npc)
    {
        SkeletonAnimation skeleton = _npc.GetComponentInChildren<SkeletonAnimation>();
        if (skeleton != null)
            skeleton.UnscaledTime = true;

        Animator animator = _npc.GetComponentInChildren<Animator>();
        if (animator != null)
        {
            m_NpcUpdateModeTmp = animator.updateMode;
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        }

        _npc.UnscaleBubblesTime(true);

        GetComponentInChildren<SkeletonAnimation>().UnscaledTime = true;
        m_PlayerUpdateModeTmp = m_Animator.updateMode;
        m_Animator.updateMode = AnimatorUpdateMode.UnscaledTime;

        VignetteAndChromaticAberration vig = Camera.main.GetComponent<VignetteAndChromaticAberration>();

        StartCoroutine(Actions.Lerp(1.0F, 5.0F, 0.5F, delegate (float t, bool f)
        {
            if (vig != null)
            {
                vig.intensity = t;
                vig.chromaticAberration = t * 3.0F;
            }

            // set timescale to zero in last stage
            if (f)
            {
                BehaviourSingleton<TimeManager>.instance.Pause(true);
            }
        }));
    }

    /// <summary>
    /// Reverses TimePause: the vignette ramps from 5 back to 1. Only on the final step does time
    /// resume and scaled animation return, so characters keep animating while time is still
    /// stopped.
    /// </summary>
    private void TimeUnpause(Npc _npc)
    {
        SkeletonAnimation skeleton = _npc.GetComponentInChildren<SkeletonAnimation>();
        Animator animator = _npc.GetComponentInChildren<Animator>();

        _npc.UnscaleBubblesTime(false);

        VignetteAndChromaticAberration vig = Camera.main.GetComponent<VignetteAndChromaticAberration>();

        StartCoroutine(Actions.Lerp(5.0F, 1.0F, 0.5F, delegate (float t, bool f)
        {
            if (vig != null)
            {
                vig.intensity = t;
                vig.chromaticAberration = t * 3.0F;
            }

            if (f)
            {
                BehaviourSingleton<TimeManager>.instance.Pause(false);

                if (skeleton != null)
                    skeleton.UnscaledTime = false;
                if (animator != null)
                    animator.updateMode = m_NpcUpdateModeTmp;

                GetComponentInChildren<SkeletonAnimation>().UnscaledTime = false;
                m_Animator.updateMode = m_PlayerUpdateModeTmp;
            }
        }));
    }

    /// <summary>
    /// Pauses time, then runs the dialogue. The completion delegate unpauses time, resumes the NPC,
    /// ends its command subscription, fires the end-of-dialogue quest condition, frees the camera,
    /// releases the StartDialogue lock and finally calls the caller's callback.
    /// </summary>
    private void SetupDialogue(string _id, Npc _npc, Action _complete = null)
    {
        TimePause(_npc);
        DialogueRunner.instance.StartDialogue(_id, delegate
        {
            // release npc
            TimeUnpause(_npc);
            _npc.Resume();
            Interlocutor = null;
            ExampleDialogueUI.CommandEvent -= _npc.OnDialogCommand;

            QuestManager.instance.InvokeCondition<TalkNpcCondition>(_npc, TalkNpcCondition.TalkType.EndDialog);

            // release player
            RTSCameraController.instance.LockDrag = false;
            RTSCameraController.instance.SetTarget(null);
            UnlockMovement();

            if (_complete != null)
            {
                _complete();
            }
        });
    }

    /// <summary>
    /// Gamepad counterpart of Interact that takes the selected transform instead of the hit's. A
    /// true result means the input was consumed. Apartment volumes and labels consume it silently,
    /// an ActionsList opens the menu (even with no available entries) unless the game is paused,
    /// and NPCs start a talk. A false result lets the caller treat it as movement.
    /// </summary>
    private bool InteractWithTransform(RaycastHit _hit, Transform _object)
    {
        ActionsList actionsList = _object.GetComponent<ActionsList>();

        if (_object.CompareTag("Apartment"))
        {
            return true;
        }

        if (_object.GetComponent<ApartmentLabel>() != null)
        {
            return true;
        }

        if (actionsList && !Pause.isOn)
        {
            List<PlayerAction> actions = new List<PlayerAction>();

            foreach (var it in actionsList.Actions)
            {
                if (ActionAvalible(it))
                {
                    actions.Add(it);
                }
            }

            if (_object.CompareTag("Door"))
            {
                Door door = _object.GetComponent<Door>();

                // Records whether this door belongs to the apartment the player is inside; the
                // door action checks read InApartment.
                InApartment = m_Apartment && m_Apartment.IsChildrenDoor(door);
            }

            PlayerActionsUI.instance.Show(actions.ToArray(), _object, _hit.point, this);
        }
        else if (TalkToNpc(_object))
        {
            // nothing
        }
        else
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Mouse version of InteractWithTransform, with the same outcomes. It differs only in using the
    /// hit's transform and passing the whole hit to the menu.
    /// </summary>
    private bool Interact(RaycastHit _hit)
    {
        ActionsList actionsList = _hit.transform.GetComponent<ActionsList>();

        if (_hit.transform.CompareTag("Apartment"))
        {
            return true;
        }

        if (_hit.transform.GetComponent<ApartmentLabel>() != null)
        {
            return true;
        }

        if (actionsList && !Pause.isOn)
        {
            List<PlayerAction> actions = new List<PlayerAction>();

            foreach (var it in actionsList.Actions)
            {
                if (ActionAvalible(it))
                {
                    actions.Add(it);
                }
            }

            if (_hit.transform.CompareTag("Door"))
            {
                Door door = _hit.transform.GetComponent<Door>();

                InApartment = m_Apartment && m_Apartment.IsChildrenDoor(door);
            }

            PlayerActionsUI.instance.Show(actions.ToArray(), _hit, this);
        }
        else if (TalkToNpc(_hit.transform))
        {
            // nothing
        }
        else
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// An action is listed when it has a callback and either needs no item, the player holds the
    /// item, or the action is marked visible anyway.
    /// </summary>
    private bool ActionAvalible(PlayerAction _action)
    {
        return _action.Callback != null && (_action.Item == null || inventory.Find(_action.Item.name) || _action.IsVisible);
    }

    public void Present(Npc npc, InventoryItemBase item)
    {

    }

    /*
     * return current floor number (0-4)
     */
    public int GetFloorNumber()
    {
        // Uses the first five sorted floor points. It finds the pair bracketing the player's
        // height and returns the closer one, or 4 above the top point. Example with heights
        // 0,3,6,9,12: y 7 lies between 6 and 9 and is closer to 6, giving floor 2; y 8 is closer
        // to 9, giving 3; y 13 gives 4.
        float playerY = transform.position.y;

        int nearIndex = 0;

        for (int i = 0; i < 4; ++i)
        {
            if (m_NavigationPoints[i].transform.position.y < playerY)
            {
                if (playerY < m_NavigationPoints[i + 1].transform.position.y)
                {
                    nearIndex = i;
                }
            }
            if(i == 3)
            {
                if(playerY > m_NavigationPoints[i + 1].transform.position.y)
                {
                    return 4;
                }
            }
        }

        bool isMostNear = Math.Abs(m_NavigationPoints[nearIndex].transform.position.y - playerY)
            > Math.Abs(m_NavigationPoints[nearIndex + 1].transform.position.y - playerY);

        return isMostNear ? nearIndex + 1 : nearIndex;
    }

    /// <summary>
    /// True while the agent is enabled and is crossing a link, computing a path, or still outside
    /// its stopping distance.
    /// </summary>
    private bool IsMoving()
    {
        return m_NavAgent.isActiveAndEnabled
            && (m_NavAgent.isOnOffMeshLink || m_NavAgent.pathPending || m_NavAgent.remainingDistance > m_NavAgent.stoppingDistance);
    }

    /// <summary>
    /// Feeds the animator, advances the action timer or path, and turns a short mouse press into a
    /// click. Clicks are read only while the agent is enabled and the UI is not blocking.
    /// </summary>
    void Update()
    {
        m_Animator.SetInteger("state", (int)m_ActivityState);

        if (m_NavAgent.isActiveAndEnabled)
        {
            m_Animator.SetFloat("speed", m_NavAgent.velocity.magnitude);
            m_Animator.SetFloat("z_normal", m_NavAgent.velocity.normalized.z);

            // While an action is pending, movement handling is skipped. Example: a 2 second
            // duration counts down for 2 seconds after arrival before InvokeAction runs the finish
            // step.
            if (m_ActionCallback != null)
            {
                // Play animation some duration
                if (m_Duration > 0.0F)
                {
                    m_Duration -= Time.deltaTime;
                }
                else
                {
                    InvokeAction();
                }
            }
            else
            {
                if (m_NavAgent.isOnOffMeshLink)
                {
                    // Off-mesh links are crossed instantly by placing the player at the link end.
                    transform.position = m_NavAgent.currentOffMeshLinkData.endPos;
                    m_NavAgent.CompleteOffMeshLink();
                }
                else if (m_NavAgent.pathPending || m_NavAgent.remainingDistance > m_NavAgent.stoppingDistance)
                {
                    Flip(m_NavAgent.velocity.x);
                }
                else if (m_NavFinishCallback != null)
                {
                    // The callback runs before the field is cleared, so any new arrival callback
                    // it assigned would be lost. Action's callback sets m_ActionCallback instead,
                    // which is unaffected.
                    m_NavFinishCallback();
                    m_NavFinishCallback = null;
                }
            }
            if (!IsBlocked())
            {
                if (Input.GetMouseButtonDown(0))
                {
                    PlayerActionsUI.instance.Hide();
                    m_MouseDownPosition = Input.mousePosition;
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    // A release within the EventSystem drag threshold of the press point counts as
                    // a click; larger moves are treated as drags and ignored.
                    if (Vector3.Distance(m_MouseDownPosition, Input.mousePosition) < EventSystem.current.pixelDragThreshold)
                    {
                        MouseClick();
                    }
                }
            }
        }
    }

    // gamepad controls handle
    void LateUpdate()
    {
        // Releasing the trigger closes the floor selector it opened.
        if (m_LeftTriggerPressed)
        {
            if (InputService.action.LeftTrigger.WasReleased)
            {
                m_LeftTriggerPressed = false;
                if (FloorSelector.instance.Shown)
                {
                    FloorSelector.instance.Hide();
                }
            }
        }

        if (Pointer)
        {
            // Keeps the screen-space pointer marker over the last clicked world point.
            Pointer.position = GetMainCamera().WorldToScreenPoint(m_HitPosition);
        }

        // camera follow player after he moving
        if (m_IsFollow)
        {
            m_IsFollow = false;
            RTSCameraController.instance.SmoothToTarget(Anchor);
        }

        // if camera not locked, other windows are closed, UI not blocked, and gameOver is not shown
        if (!RTSCameraController.instance.LockDrag && !GuiManager.instance.IsActivated() && !IsBlocked() && !IsLocked && !TimeManager.instance.paused)
        { 
            // Checks run in priority order: trigger opens floor selection, stick movement, Action1
            // interaction, Action2 cancel, stick-click camera recenter.
            if (!m_LeftTriggerPressed && InputService.action.LeftTrigger.WasPressed)
            {
                m_LeftTriggerPressed = true;
                FloorSelector.instance.Show();
                PlayerActionsUI.instance.Hide();
            }

            // component movement from 
            else if (!PlayerActionsUI.instance.Shown &&
                     !GuiManager.instance.IsActivated() &&
                     !InputService.action.LeftTrigger &&
                     !FloorSelector.instance.Shown &&
                     InputService.action.LeftStick &&
                     !Book.IsBookTop())
            {
                // Dead zones are 0.2 on X and 0.3 on Y, and any axis past its dead zone moves at
                // least 0.4. Example: X 0.25 becomes 0.4, X 0.8 stays 0.8, X -0.1 becomes 0.
                float x = 0.0F;
                float z = 0.0F;

                if (InputService.action.LeftStickX > 0.2F)
                {
                    x = Mathf.Max(0.4F, InputService.action.LeftStickX);
                }

                if (InputService.action.LeftStickY > 0.3F)
                {
                    z = Mathf.Max(0.4F, InputService.action.LeftStickY);
                }

                if (InputService.action.LeftStickX < -0.2F)
                {
                    x = Mathf.Min(-0.4F, InputService.action.LeftStickX);
                }

                if (InputService.action.LeftStickY < -0.3F)
                {
                    z = Mathf.Min(-0.4F, InputService.action.LeftStickY);
                }

                // Uses the larger of the two axis values as the vertical velocity component.
                float y = Mathf.Max(x, z);
                Vector3 point = m_NavAgent.transform.position + new Vector3(x, y, z);
                m_NavAgent.speed = NormalSpeed;

                // Holding Action1 while steering switches the agent to RunSpeed.
                if (InputService.action.Action1.IsPressed)
                {
                    point += new Vector3(InputService.action.LeftStickX, 0.0F, InputService.action.LeftStickY);
                    m_NavAgent.speed = RunSpeed;
                }

                // Steering ends any pending action and path, then drives the agent by velocity
                // directly. Example: x 0.4, z 0 gives y 0.4, so at speed 2 the velocity is (0.8,
                // 0.8, 0).
                CancelAction();
                m_NavAgent.ResetPath();
                m_NavAgent.velocity = new Vector3(x, y, z) * m_NavAgent.speed;
                Flip(m_NavAgent.velocity.x);
                m_IsFollow = true;

                InteractionArea.instance.ManualSelection(false);
            }
            // info message or action
            else if (InputService.action.Action1.WasPressed &&
                     !PlayerActionsUI.instance.Shown &&
                     !FloorSelector.instance.Shown &&
                     !IsMoving())
            {
                // Without a selected object the press does nothing and LateUpdate returns early.
                Collider col = InteractionArea.instance.GetCurrentObject();

                if (!col)
                {
                    return;
                }

                // Consumes the press so it is not read again as a new Action1 press.
                InputService.action.Action1.ClearInputState();

                RaycastHit hit;

                if (InteractRaycast(out hit, col.bounds.center))
                {
                    InteractWithTransform(hit, col.transform);
                }
            }
            // cancel interaction
            else if (InputService.action.Action2.WasPressed)
            {
                PlayerActionsUI.instance.Hide();
                CancelAction();
            }
            // center to player
            else if (InputService.action.LeftStickButton.WasPressed)
            {
                RTSCameraController.instance.SmoothToTarget(Anchor);
            }
            else if (!InputService.action.LeftStickY)
            {
                m_ChangeFloor = false;
            }
        }

        // A floor move ends when no path is pending, the agent is within stopping distance and it
        // either has no path or has stopped. The camera then recenters on the player.
        if (!m_NavAgent.pathPending && m_IsMovingOnFloor)
        {            
            if(m_NavAgent.remainingDistance <= m_NavAgent.stoppingDistance)
            {
                if (!m_NavAgent.hasPath || m_NavAgent.velocity.sqrMagnitude == 0f)
                {
                    RTSCameraController.instance.SmoothToTarget(Anchor);
                    m_IsMovingOnFloor = false;
                }
            }         
        }     
    }

    /// <summary>
    /// A left click either interacts with what it hits or walks to the hit point. A second click
    /// near the current destination while the player is still moving raises the speed to RunSpeed.
    /// </summary>
    private void MouseClick()
    {
        RaycastHit hit;
        if (LeftRaycast(out hit))
        {
            m_NavAgent.speed = NormalSpeed;

            if (Interact(hit))
            {
                // nothing to do
            }
            else
            {
                if (Pointer)
                {
                    m_PointerAnim.SetTrigger("show");
                }

                m_HitPosition = hit.point;

                CancelAction();

                // Captured before Move so the new destination can be compared with the previous
                // one.
                Vector3 oldDest = m_NavAgent.destination;

                Move(hit.point);

                // The velocity here is still from the previous path, so only a player already
                // moving can switch to running.
                if (m_NavAgent.velocity.sqrMagnitude > 0.0F)
                {
                    if ((oldDest - m_NavAgent.destination).sqrMagnitude < RunSpeedEpsilon)
                    {
                        m_NavAgent.speed = RunSpeed;
                    }
                }

                
            }
        }
    }

    /// <summary>
    /// Deselects the gamepad camera target and records whether this is a floor move. With FixedZ,
    /// the player's own z replaces the target's.
    /// </summary>
    private bool Move(Vector3 _point, bool _IsMovingOnFloor = false)
    {
        GamepadCameraController.instance.Deselect();
        m_IsMovingOnFloor = _IsMovingOnFloor;
        return SetDestination(new Vector3(_point.x, _point.y, FixedZ ? transform.position.z : _point.z));
    }

    /// <summary>
    /// Passing no target makes SetDestination succeed without moving, so the action starts where
    /// the player stands on the next Update.
    /// </summary>
    public void ApplyAction(PlayerAction _action)
    {
        ApplyAction(null, _action);
    }

    /// <summary>
    /// Wraps a PlayerAction into start, cancel and complete delegates and starts it with Action.
    /// Start rechecks availability and reports Started or Cancelled. Cancel and complete both
    /// release the click lock if BlockClicks is set. Complete runs the caller's callback, reports
    /// Finished and removes its own cancel delegate.
    /// </summary>
    public void ApplyAction(Transform _target, PlayerAction _action, Action _callback = null, Action _cancel_callback = null)
    {
        Action action = delegate ()
        {
            if (_action.Callback != null)
            {
                if (_action.Callback.Available(this, _target, _action))
                {
                    _action.Callback.StateCallback(PlayerActionCallback.State.Started);
                }
                else
                {
                    _action.Callback.StateCallback(PlayerActionCallback.State.Cancelled);
                }
            }
        };

        Action action_cancel = delegate ()
        {
            if (_action.BlockClicks)
            {
                UnlockMovement();
            }

            if (_action.Callback != null)
            {
                _action.Callback.StateCallback(PlayerActionCallback.State.Cancelled);
            }
        };

        Action action_complete = delegate ()
        {
            if (_action.BlockClicks)
            {
                UnlockMovement();
            }

            if (_callback != null)
            {
                _callback();
            }

            if (_action.Callback != null)
            {
                _action.Callback.StateCallback(PlayerActionCallback.State.Finished);
            }

            m_CancelCallback -= action_cancel;
        };

        // The lock must come before Action: a first lock calls ResetPath, which would otherwise
        // wipe the arrival callback Action stores.
        if (_action.BlockClicks)
        {
            LockMovement();
        }

        Action(_target, _action.Action, _action.State, _action.Duration, _action.Loop,
            Misc.GetChapterValue(_action.Audio, _action.ChaptersAudio), _action.CompleteAudio, action, action_complete, _action.Waypoint);

        m_Guilty = _action.Guilty;

        // Cancel delegates are added after Action, because setting the destination runs
        // CancelAction and clears the previous list. The list then holds only this action's
        // delegates.
        m_CancelCallback += _cancel_callback;
        m_CancelCallback += action_cancel;
    }

    /// <summary>
    /// Walks to the target's nearest waypoint. On arrival it sets the action state, faces the
    /// target, turns acceleration off, sets the duration and loop, plays the clip and runs the
    /// start callback. When the duration ends, m_ActionCallback sets the follow-up state, plays the
    /// completion clip and runs the finish callback. Nothing is scheduled if the destination fails.
    /// </summary>
    private void Action(Transform _target, ActivityState _action, ActivityState _state = ActivityState.IdleOrWalk, float _duration = 0.0F,
        bool _loop = true, ActionAudioSettings _clip = null, ActionAudioSettings _complete_clip = null,
        Action _start_callback = null, Action _finish_callback = null, GameObject _waypoint = null)
    {
        if (SetDestination(_target, _waypoint))
        {
            // Saved only after the destination succeeds, because SetDestination's CancelAction
            // resets it to null.
            m_LastTarget = _target;
            m_NavFinishCallback = delegate ()
            {
                m_ActivityState = _action;

                RotateToTarget(_target);

                SceneGui.instance.AccelerationOff();

                m_Duration = _duration;
                GetComponentInChildren<SkeletonAnimation>().loop = _loop;

                ActionAudioPlayer.PlayActionAudio(this, _clip);

                if (_start_callback != null)
                {
                    _start_callback();
                }

                m_ActionCallback = delegate ()
                {
                    m_ActivityState = _state;

                    ActionAudioPlayer.PlayActionAudio(this, _complete_clip);

                    if (_finish_callback != null)
                    {
                        _finish_callback();
                    }
                };
            };
        }
    }

    /// <summary>
    /// A null target counts as success without moving. An optional waypoint object is matched by
    /// name among the target's waypoints.
    /// </summary>
    private bool SetDestination(Transform _transform, GameObject _waypoint)
    {
        if (_transform == null)
        {
            return true;
        }

        Transform nearest = NearestWaypoint(_transform, _waypoint == null ? null : _waypoint.name);

        return SetDestination(nearest.position);
    }

    /// <summary>
    /// On success, the current action is cancelled, so every new destination ends the previous
    /// action and runs its cancel delegates. On failure it logs an error and leaves the current
    /// action running.
    /// </summary>
    private bool SetDestination(Vector3 _point)
    {
        if (!m_NavAgent.SetDestination(_point))
        {

            Debug.LogError("SetDestination FAILED! Player has wrong destination!");
            return false;
        }

        CancelAction();

        return true;
    }

    /// <summary>
    /// Clears the callback only after it runs, so a new m_ActionCallback assigned inside it would
    /// be discarded.
    /// </summary>
    private void InvokeAction()
    {
        if (m_ActionCallback != null)
        {
            m_ActionCallback();
            m_ActionCallback = null;
        }
    }

    /// <summary>
    /// Runs and drops all cancel delegates, then returns to idle. The animation loops again, timers
    /// and callbacks clear, the target is forgotten and action audio stops.
    /// </summary>
    private void CancelAction()
    {
        if (m_CancelCallback != null)
        {
            m_CancelCallback();
            m_CancelCallback = null;
        }

        GetComponentInChildren<SkeletonAnimation>().loop = true;
        m_Duration = 0.0F;
        m_ActionCallback = null;
        m_NavFinishCallback = null;
        m_ActivityState = ActivityState.IdleOrWalk;
        m_Guilty = false;
        m_LastTarget = null;

        ActionAudioPlayer.StopActionAudio(this);
    }

    /*
     * player skeleton orientation
     */
    private void Flip(float direction)
    {
        // Changes below 0.1 are ignored to avoid jitter. A positive direction gives a negative x
        // scale. Example: scale.x 1 and direction 2 give -1, and direction -2 gives 1.
        if (Mathf.Abs(direction) < 0.1F)
        {
            return;
        }

        Vector3 scale = m_Skeleton.transform.localScale;

        scale.x = -Mathf.Abs(scale.x) * Mathf.Sign(direction);

        m_Skeleton.transform.localScale = scale;
    }

    /*
     * player skeleton orientation to target position
     */
    public void RotateToTarget(Transform _target)
    {
        // Waypoints are replaced by their parent object, so the player faces the object itself
        // rather than the spot it stands on.
        if (_target == null)
        {
            return;
        }

        if (_target.CompareTag("WayPoint"))
        {
            _target = _target.parent;
        }

        Flip((_target.position - transform.position).x);
    }

    /// <summary>
    /// True while any lock is held. The setter counts up or down and clamps a negative count to 0
    /// with an error.
    /// </summary>
    public bool IsLocked
    {
        get { return m_MovementLocksCount > 0; }
        private set
        {
            if (value)
            {
                m_MovementLocksCount++;
            }
            else
            {
                m_MovementLocksCount--;
            }

            if (m_MovementLocksCount < 0)
            {
                Debug.LogError("movement locks error");
                m_MovementLocksCount = 0;
            }
        }
    }

    /// <summary>
    /// Only the first lock stops the path and zeroes Mask; nested locks just count. Example: lock,
    /// lock, unlock leaves the count at 1 and Mask still 0.
    /// </summary>
    public void LockMovement()
    {
        if (!IsLocked)
        {
            ResetPath();
            m_MaskTmp = Mask.value;
            Mask.value = 0;
        }

        IsLocked = true;
    }

    /// <summary>
    /// Mask is restored only when the count reaches 0.
    /// </summary>
    public void UnlockMovement()
    {
        IsLocked = false;

        if (!IsLocked)
        {
            Mask.value = m_MaskTmp;
        }
    }

    /// <summary>
    /// Freezes all animation and disables this component, which stops Update and LateUpdate, then
    /// unlocks the achievement and hands over to the end-game death sequence.
    /// </summary>
    public void Dead()
    {
        GetComponentInChildren<AnimationProxy>().enabled = false;
        GetComponentInChildren<Animator>().speed = 0.0F;
        GetComponentInChildren<SkeletonAnimation>().timeScale = 0.0F;

        enabled = false;

        ServicesController.UnlockAchievement(AchievementDeadMan);
        EndGameController.instance.Death();
    }

    /// <summary>
    /// Charges the fight cost from GameSettings HealthCost to the player's funds.
    /// </summary>
    public void Fight()
    {
        Funds.instance.FightPenalty(BalanceSingleton<GameSettings>.instance.HealthCost);
    }

    public void Trash()
    {

    }

    /// <summary>
    /// Any NPC-tagged target consumes the interaction, even when the NPC is unavailable; it then
    /// only shows a thought bubble. An available NPC is paused while the player walks over with a
    /// zero-length action. On arrival the NPC resumes and the dialogue starts.
    /// </summary>
    public bool TalkToNpc(Transform _target)
    {
        if (_target.CompareTag("NPC"))
        {
            Npc npc = _target.GetComponent<Npc>();

            npc.ThoughtAbout(Avatar, !npc.IsAvailable());

            if (npc.IsAvailable())
            {
                npc.Pause();

                Action(_target, ActivityState.IdleOrWalk, ActivityState.IdleOrWalk, 0.0F, true, null, null, null, delegate ()
                {
                    npc.Resume();
                    // Drops the resume-on-cancel delegate so a later CancelAction during the
                    // dialogue cannot resume the NPC again.
                    m_CancelCallback = null;
                    StartDialogue(npc.DialogId, npc);
                });

                m_Guilty = false;
                // Added after Action has set the destination, so cancelling the walk resumes the
                // paused NPC.
                m_CancelCallback += delegate ()
                {
                    npc.Resume();
                };
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Base for actions in the actions menu. TryRun checks Available and then calls Run, which
    /// normally queues the walk and animation through ApplyAction. TryApplyAction rechecks
    /// availability on completion, because the target may have changed while the player walked. If
    /// it has, the whole action is cancelled.
    /// </summary>
    public abstract class PlayerActionCallback
    {
        public enum State { Started, Finished, Cancelled }

        private Action<State> _StateCallback;

        protected abstract void Run(Player _player, Transform _target, PlayerAction _action);
        public abstract bool Available(Player _player, Transform _target, PlayerAction _action);

        /*
         * returns current callback state and full player action(destination, wait to animation)
         */
        public Action<State> StateCallback
        {
            // The setter replaces null with an empty handler, so StateCallback can always be
            // invoked.
            get { return _StateCallback; }
            private set { _StateCallback = value != null ? value : delegate (State state) { }; }
        }

        /*
         * triggerring when player have reached target position looking at target
         */
        public void TryRun(Player _player, Transform _target, PlayerAction _action, Action<State> _state_callback = null)
        {
            // Stores the caller's state callback first, so a Cancelled report reaches it even when
            // Run never starts.
            StateCallback = _state_callback;

            if (Available(_player, _target, _action))
            {
                Run(_player, _target, _action);
            }
            else
            {
                StateCallback(State.Cancelled);
            }
        }

        /*
         * actions check again, just for sure
         */
        protected void TryApplyAction(Player _player, Transform _target, PlayerAction _action, Action _do_action)
        {
            // Runs the effect only if the action is still available; otherwise the player's
            // current action is cancelled.
            if (Available(_player, _target, _action))
            {
                _do_action();
            }
            else
            {
                _player.CancelAction();
            }
        }
    }

    /*
     * how to open door? its simple!
     */
    public class UnlockDoor : PlayerActionCallback
    {
        /// <summary>
        /// Needs a closed door without full permission and the player outside the apartment. The
        /// apartment must be occupied or always rented. On completion the player gets permission
        /// and apartment access. The door opens and closes, and the dark zone clears the apartment
        /// target after the door's close delay.
        /// </summary>
        public override bool Available(Player _player, Transform _target, PlayerAction _action)
        {
            if (_target.CompareTag("Door"))
            {
                Door door = _target.GetComponent<Door>();
                Apartment apartment = door.GetComponentInParent<Apartment>();

                if (!door.FullPermission && !door.IsOpened() && !door.IsVisualOpened() && !_player.InApartment)
                {
                    if (!apartment.IsEmpty() || apartment.AlwaysRented)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        protected override void Run(Player _player, Transform _target, PlayerAction _action)
        {
            Door door = _target.GetComponent<Door>();

            _player.ApplyAction(_target, _action, delegate ()
            {
                TryApplyAction(_player, _target, _action, delegate ()
                {
                    if (door)
                    {
                        door.FullPermission = true;

                        door.Open(_player.transform);
                        door.Close();

                        Apartment apartment = door.GetComponentInParent<Apartment>();

                        apartment.Access = true;
                        apartment.Target = _player.transform;

                        door.DarkZone.DelayedShow(door.CloseDelay, delegate ()
                        {
                            apartment.Target = null;
                        });
                    }
                });
            });
        }
    }

    /*
     * someone is here!
     */
    public class KnockKnockDoor : PlayerActionCallback
    {
        /// <summary>
        /// Needs a closed door of a rented apartment, approached from outside. Knocking only takes
        /// effect when the door has Settlers.
        /// </summary>
        public override bool Available(Player _player, Transform _target, PlayerAction _action)
        {
            if (_target.CompareTag("Door"))
            {
                Door door = _target.GetComponent<Door>();
                Apartment apartment = door.GetComponentInParent<Apartment>();

                if (!door.IsOpened() && apartment.rented && !door.IsVisualOpened() && !_player.InApartment)
                {
                    return true;
                }
            }

            return false;
        }

        protected override void Run(Player _player, Transform _target, PlayerAction _action)
        {
            Door door = _target.GetComponent<Door>();

            _player.ApplyAction(_target, _action, delegate ()
            {
                TryApplyAction(_player, _target, _action, delegate ()
                {
                    if (door && door.Settlers > 0)
                    {
                        door.KnockKnock = true;
                    }
                });
            });
        }
    }

    /*
     * peep from darkzone
     */
    public class PeepDoor : PlayerActionCallback
    {
        /// <summary>
        /// Needs an active dark zone with its peep cone not already shown. The cancel delegate
        /// hides the peep, and ShowPeep's own end callback cancels the action, which in turn runs
        /// that hide.
        /// </summary>
        public override bool Available(Player _player, Transform _target, PlayerAction _action)
        {
            if (_target.CompareTag("Door"))
            {
                Door door = _target.GetComponent<Door>();

                if (door && !door.IsOpened() && door.DarkZone != null && door.DarkZone.isActiveAndEnabled && !door.PeepCone.activeSelf && !door.IsVisualOpened() && !_player.InApartment)
                {
                    return true;
                }
            }

            return false;
        }

        protected override void Run(Player _player, Transform _target, PlayerAction _action)
        {
            Door door = _target.GetComponent<Door>();

            _player.ApplyAction(_target, _action, delegate ()
            {
                TryApplyAction(_player, _target, _action, delegate ()
                {
                    door.ShowPeep(delegate () { _player.CancelAction(); });
                });
            },
            delegate ()
            {
                door.HidePeep();
            });
        }
    }

    /*
     * search something, weee
     */
    public class Search : PlayerActionCallback
    {
        /// <summary>
        /// Available on any SearchableProps that is not broken. Search runs after the animation
        /// finishes.
        /// </summary>
        public override bool Available(Player _player, Transform _target, PlayerAction _action)
        {
            var searchable = _target.GetComponent<SearchableProps>();
            return searchable && !searchable.Broke;
        }

        protected override void Run(Player _player, Transform _target, PlayerAction _action)
        {
            SearchableProps search = _target.GetComponent<SearchableProps>();

            _player.ApplyAction(_target, _action, delegate ()
            {
                TryApplyAction(_player, _target, _action, delegate ()
                {
                    search.Search();
                });
            });
        }
    }

    /// <summary>
    /// Needs broken SearchableProps. Completion uses up one unit of the required item, repairs the
    /// props and sends each roomer currently in their own apartment to the nearest valid waypoint
    /// of the props. If none is valid, the props themselves are the target.
    /// </summary>
    public class Repair : PlayerActionCallback
    {
        public override bool Available(Player _player, Transform _target, PlayerAction _action)
        {
            var searchable = _target.GetComponent<SearchableProps>();

            if (searchable && searchable.Broke)
            {
                return true;
            }

            return false;
        }

        protected override void Run(Player _player, Transform _target, PlayerAction _action)
        {
            SearchableProps search = _target.GetComponent<SearchableProps>();

            _player.ApplyAction(_target, _action, delegate ()
            {
                TryApplyAction(_player, _target, _action, delegate ()
                {
                    // remove item from inventory
                    InventoryItemBase item = _player.inventory.Find(_action.Item.name);

                    if (item)
                    {
                        if (item.count > 1)
                        {
                            item.count -= 1;
                        }
                        else
                        {
                            _player.inventory.Remove(item, false);
                        }

                        search.Repair();

                        // find npc to speak about repair item
                        var npcs = _player.m_Apartment.roomers.Where(n => n.CurrentApatment == n.apartment);
                        var waypoints = search.transform.GetComponentsInChildren<WayPoint>();

                        foreach (var npc in npcs)
                        {
                            WayPoint way = Misc.GetNearestValid(waypoints, npc.transform.position, npc);
                            npc.ApplyAction(BalanceSingleton<GameSettings>.instance.m_RepairedAction,
                                way != null ? way.transform : search.transform);
                        }
                    }
                });
            });
        }
    }

    /// <summary>
    /// Always available; it opens the worktable UI after the animation.
    /// </summary>
    public class OpenWorktable : PlayerActionCallback
    {
        public override bool Available(Player _player, Transform _target, PlayerAction _action)
        {
            return true;
        }

        protected override void Run(Player _player, Transform _target, PlayerAction _action)
        {
            _player.ApplyAction(_target, _action, delegate ()
            {
                TryApplyAction(_player, _target, _action, delegate ()
                {
                    SceneGui.instance.ShowWorktable();
                });
            });
        }
    }

    /// <summary>
    /// Needs a camera spot and a carried camera spy device of a different level than the one
    /// installed. Where the apartment is not AlwaysOpen and has bound NPCs, completion only revokes
    /// FullAccess. Otherwise any installed camera returns to the inventory, the new one is set, one
    /// unit is consumed and the quest gets -1.
    /// </summary>
    public class InstallCamera : PlayerActionCallback
    {
        public override bool Available(Player _player, Transform _target, PlayerAction _action)
        {
            if (_action.Item == null)
            {
                return false;
            }

            InventoryItemBase item = _player.inventory.Find(_action.Item.name);

            CameraDeviceController camera = _target.GetComponent<CameraDeviceController>();

            if (camera && item && item is InventoryItemSpyDevice)
            {
                InventoryItemSpyDevice spyDevice = item as InventoryItemSpyDevice;

                if (spyDevice.Type == InventoryItemSpyDevice.DeviceType.Camera && spyDevice.Level != camera.CurrentLevel())
                {
                    return true;
                }
            }

            return false;
        }

        protected override void Run(Player _player, Transform _target, PlayerAction _action)
        {
            CameraDeviceController camera = _target.GetComponent<CameraDeviceController>();

            InventoryItemSpyDevice device = _player.inventory.Find(_action.Item.name) as InventoryItemSpyDevice;

            _player.ApplyAction(_target, _action, delegate ()
            {
                TryApplyAction(_player, _target, _action, delegate ()
                {
                    Apartment apartment = camera.GetComponentInParent<Apartment>();

                    if (apartment != null && !apartment.AlwaysOpen && apartment.GetBoundedNpcs().Count > 0)
                    {
                        apartment.FullAccess = false;
                    }
                    else
                    {
                        if (camera.CurrentLevel() > -1)
                        {
                            _player.inventory.Add(camera.RemCamera(), 1);
                        }

                        if (camera.SetCamera(device))
                        {
                            device.RemCount(1);

                            QuestManager.instance.InvokeCondition<InstallSpyDeviceCondition>(device, _target.GetComponentInParent<Apartment>(), -1);
                        }
                    }
                });
            });
        }
    }

    /// <summary>
    /// Available while a camera is installed (level above -1). The device returns to the inventory,
    /// and the quest condition gets +1.
    /// </summary>
    public class UninstallCamera : PlayerActionCallback
    {
        public override bool Available(Player _player, Transform _target, PlayerAction _action)
        {
            CameraDeviceController camera = _target.GetComponent<CameraDeviceController>();

            if (camera && camera.CurrentLevel() > -1)
            {
                return true;
            }

            return false;
        }

        protected override void Run(Player _player, Transform _target, PlayerAction _action)
        {
            CameraDeviceController camera = _target.GetComponent<CameraDeviceController>();

            _player.ApplyAction(_target, _action, delegate ()
            {
                TryApplyAction(_player, _target, _action, delegate ()
                {
                    InventoryItemSpyDevice device = camera.RemCamera();

                    _player.inventory.Add(device, 1);

                    // quest event
                    QuestManager.instance.InvokeCondition<InstallSpyDeviceCondition>(device, _target.GetComponentInParent<Apartment>(), 1);
                });
            });
        }
    }

    /// <summary>
    /// Needs a carried spy device item and a SearchableProps target.
    /// </summary>
    public class InstallTap : PlayerActionCallback
    {
        public override bool Available(Player _player, Transform _target, PlayerAction _action)
        {
            if (_action.Item == null)
            {
                return false;
            }

            SearchableProps searchable = _target.GetComponent<SearchableProps>();

            InventoryItemBase item = _player.inventory.Find(_action.Item.name);

            if (item && item is InventoryItemSpyDevice && searchable)
            {
                return true;
            }

            return false;
        }

        protected override void Run(Player _player, Transform _target, PlayerAction _action)
        {            
            _player.ApplyAction(_target, _action, delegate ()
            {
                TryApplyAction(_player, _target, _action, delegate ()
                {
                });
            });
        }
    }

    /// <summary>
    /// Needs the poster item in the inventory. One unit is consumed, any poster already on the spot
    /// is taken down, and the new one is hung; the quest gets -1.
    /// </summary>
    public class AddPoster : PlayerActionCallback
    {
        public override bool Available(Player _player, Transform _target, PlayerAction _action)
        {
            return _player.inventory.Find(_action.Item.name) != null;            
        }

        protected override void Run(Player _player, Transform _target, PlayerAction _action)
        {
            _player.ApplyAction(_target, _action, delegate ()
            {
                TryApplyAction(_player, _target, _action, delegate ()
                {
                    InventoryItemFurniture poster = _player.inventory.Find(_action.Item.name) as InventoryItemFurniture;

                    poster.RemCount(1);

                    PosterController posterController = _target.GetComponent<PosterController>();

                    if (!posterController.IsEmpty())
                    {
                        posterController.TakePoster();
                    }

                    posterController.AddPoster(poster);

                    QuestManager.instance.InvokeCondition<AddPosterCondition>(poster, -1);
                });
            });
        }
    }

    /// <summary>
    /// Needs a poster on the spot. It moves to the inventory, and the quest gets +1.
    /// </summary>
    public class RemovePoster : PlayerActionCallback
    {
        public override bool Available(Player _player, Transform _target, PlayerAction _action)
        {
            return !_target.GetComponent<PosterController>().IsEmpty();
        }

        protected override void Run(Player _player, Transform _target, PlayerAction _action)
        {
            _player.ApplyAction(_target, _action, delegate ()
            {
                TryApplyAction(_player, _target, _action, delegate ()
                {
                    InventoryItemFurniture poster = _target.GetComponent<PosterController>().TakePoster();

                    _player.inventory.Add(poster);

                    QuestManager.instance.InvokeCondition<AddPosterCondition>(poster, 1);
                });
            });
        }
    }

    /// <summary>
    /// Always available. The mailbox window is found even when inactive, then shown.
    /// </summary>
    public class OpenMailbox : PlayerActionCallback
    {
        public override bool Available(Player _player, Transform _target, PlayerAction _action)
        {
            return true;
        }

        protected override void Run(Player _player, Transform _target, PlayerAction _action)
        {
            _player.ApplyAction(_target, _action, delegate ()
            {
                TryApplyAction(_player, _target, _action, delegate ()
                {
                    SceneGui.instance.AccelerationOff();
                    _target.GetComponentInChildren<MailboxWindow>(true).Show();
                });
            });
        }
    }

    /// <summary>
    /// Marks the phone as in use for the whole conversation with its Npc and frees it in the
    /// dialogue's completion callback.
    /// </summary>
    public class Callphone : PlayerActionCallback
    {
        public override bool Available(Player _player, Transform _target, PlayerAction _action)
        {
            return true;
        }

        protected override void Run(Player _player, Transform _target, PlayerAction _action)
        {
            _player.ApplyAction(_target, _action, delegate ()
            {
                TryApplyAction(_player, _target, _action, delegate ()
                {
                    SceneGui.instance.AccelerationOff();

                    Npc npc = _target.GetComponent<Npc>();
                    SpyPhone phone = _target.GetComponent<SpyPhone>();

                    phone.InUse = true;

                    _player.StartDialogue(npc.DialogId, npc, delegate ()
                    {
                        phone.InUse = false;
                    });

                    QuestManager.instance.InvokeCondition<AnswerPhoneCondition>();
                });
            });
        }
    }

    /// <summary>
    /// Empties the box's inventory and deactivates it, so its contents are discarded.
    /// </summary>
    public class RemoveBox : PlayerActionCallback
    {
        public override bool Available(Player _player, Transform _target, PlayerAction _action)
        {
            return true;
        }

        protected override void Run(Player _player, Transform _target, PlayerAction _action)
        {
            _player.ApplyAction(_target, _action, delegate ()
            {
                TryApplyAction(_player, _target, _action, delegate ()
                {
                    _target.GetComponent<SearchableProps>().Inventory.Clear();
                    _target.gameObject.SetActive(false);
                });
            });
        }
    }

    /// <summary>
    /// Only acts on the apartment the player is in and only without FullAccess. The player is
    /// walked to its "outside_way_point" using the police escort action, and its doors close when
    /// that finishes.
    /// </summary>
    public void MoveFromApartment(Apartment apartment)
    {
        if (apartment == null || apartment.FullAccess)
        {
            return;
        }

        if (apartment.Equals(CurrentApartment))
        {
            WayPoint outWay = CurrentApartment.GetComponentsInChildren<WayPoint>().FirstOrDefault(w => w.name == "outside_way_point");

            if (outWay)
            {
                ApplyAction(outWay.transform, Police.instance.PlayerEscortAction, delegate ()
                {
                    apartment.CloseDoors();
                });
            }
        }
    }
    /// <summary>
    /// The floor number indexes the height-sorted floor points. The floor-move flag keeps Teleport
    /// triggers from reopening the selector on the way.
    /// </summary>
    public void MoveToFloor(int _floor)
    {
        m_ChangeFloor = true;
        Move(m_NavigationPoints[_floor].transform.position, true);
    }

    /// <summary>
    /// Handles player-related dialogue commands. Each command that takes an argument needs at least
    /// one; bad item names and non-integer amounts are logged and ignored.
    /// </summary>
    private void OnDialogCommand(string command, string[] args)
    {
        if (command.Equals("give_item") && args.Length >= 1)
        {
            string itemName = args[0];

            InventoryItemBase item = inventory.Find(itemName);

            if (item == null)
            {
                Debug.LogError(string.Format("item {0} not found in player inventory", itemName));
            }
            else
            {
                // try to run callback for quest, callbacks must be placed before item removing
                QuestManager.instance.InvokeCondition<GiveFromInventoryObjectCondition>(item);

                inventory.Remove(item, 1, false);
            }
        }
        else if (command.Equals("get_item") && args.Length >= 1)
        {
            string itemName = args[0];

            InventoryItemBase item = InventoryItemBase.FindItem(itemName);

            if (item == null)
            {
                Debug.LogError(string.Format("get_item: item {0} not found", itemName));
            }
            else
            {
                // Besides adding the item, the inventory window opens, scrolls to the item's view
                // and pulses it before selecting it.
                inventory.Add(item, 1);

                InventoryWindow.instance.InventoryToggle.isOn = true;
                InventoryWindow.instance.CurrentPropsWindow = null;

                var inventoryItemViews = InventoryWindow.instance.InventoryItems;

                InventoryItemView view = inventoryItemViews.FirstOrDefault(it => it.item.name.Equals(item.name));

                InventoryWindow.instance.GetComponentInChildren<MoveableScrollRect>().MoveToItem(view);

                view.PulseImage(delegate ()
                {
                    view.m_SelectButton.isOn = true;
                });

                // try to run callback for quest
                QuestManager.instance.InvokeCondition<TakeObjectCondition>(item, -1);
            }
        }
        else if (command.Equals("money") && args.Length >= 1)
        {
            int money = 0;
            // Amounts must parse as Int32; negative values pass through to Funds unchanged.
            if (!Int32.TryParse(args[0], out money))
            {
                Debug.LogError(string.Format("bad money value: {0}", args[0]));
            }
            else
            {
                Funds.instance.AddDialogueMoney(money);
            }

        }
        else if (command.Equals("state_points") && args.Length >= 1)
        {
            int points = 0;
            if (!Int32.TryParse(args[0], out points))
            {
                Debug.LogError(string.Format("bad state_points value: {0}", args[0]));
            }
            else
            {
                Funds.instance.AddDialogueSP(points);
            }
        }
        else if (command.Equals("nopenalties"))
        {
            // Clears the current penalties and escorts the player out if the current apartment has
            // bound NPCs.
            Penalties = 0;
            if(CurrentApartment && CurrentApartment.GetBoundedNpcs().Count > 0)
            {
                MoveFromApartment(CurrentApartment);
            }
        }
        else if(command.Equals("confiscate"))
        {
            Confiscate();
        }
    }

    /* 
     * saving data between level reloading
     */
    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        // Order: position, global and current penalties, first-steal flag, daily and global steal
        // counts, stolen list, inventory. OnLoad reads in exactly this order.
        data.Enqueue(transform.position);
        data.Enqueue(GlobalPenalties);
        data.Enqueue(Penalties);
        data.Enqueue(m_FirstSteal);
        data.Enqueue(m_DailyStealedItems);
        data.Enqueue(m_GlobalStealedItems);

        m_StealedItems.OnSave(data);
        inventory.OnSave(data);
    }

    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        // Warp moves the NavMeshAgent itself, so the agent does not undo the restored position.
        GetComponent<NavMeshAgent>().Warp((Vector3)data.Dequeue());
        GlobalPenalties = (int)data.Dequeue();
        Penalties = (int)data.Dequeue();
        m_FirstSteal = (bool)data.Dequeue();
        m_DailyStealedItems = (int)data.Dequeue();
        m_GlobalStealedItems = (int)data.Dequeue();

        m_StealedItems.OnLoad(data);
        inventory.OnLoad(data);
    }

    /// <summary>
    /// Identifies this handler's saved data by the game object's UID from SaveLoadManager.
    /// </summary>
    string SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject);
    }
}
