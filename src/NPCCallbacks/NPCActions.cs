/*
 * Defines NPC action assets and the callbacks they run. An action carries animation, bubble,
 * timing, priority, waypoint and item data. SetupAction returns a delegate that removes each
 * expended item from a prop holding it, then runs the Callback with the NPC and the action. Each
 * NPCActionCallback subclass applies one outcome, such as death, arrest, a poster, moving out or
 * apartment access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

using NPCCallbacks;
using Object = UnityEngine.Object;


public class NPCAction : BalanceObject {
    private static NPCAction[] allNpcActions;

    /// <summary>
    /// Filled lazily from all loaded NPCAction assets on first read; the setter ignores its value
    /// and only clears the cache so the next read reloads.
    /// </summary>
    public static NPCAction[] AllNpcActions {
        get {
            if (allNpcActions == null) {
                allNpcActions = Resources.FindObjectsOfTypeAll<NPCAction>();
            }
            return allNpcActions;
        }
        set { allNpcActions = null; } // для инспектора
    }

    public string EventId;
    public string Name;
    public Npc.NPCActions Action;
	public Npc.NPCWalkActions WalkAction;
    public NPCCallbacks.NPCActionCallback Callback;
    
    public BubbleController.BubbleActions Bubble;
    [SerializeField]
    Sprite BubbleIcon;

    public Sprite GetBubbleIcon() {
        // Resolved through Misc.GetChapterValue from the default icon and the per-chapter
        // overrides below.
        return Misc.GetChapterValue(BubbleIcon, OverridedBubbleIcons);
    }

    public void SetBubbleIcon(Sprite sprite) {
        Misc.SetChapterValue(BubbleIcon, ref OverridedBubbleIcons, sprite);
    }
    [SerializeField]
    Dictionary<ChaptersSettings.Chapters, Sprite> OverridedBubbleIcons;

    public RealTime Duration;
	public float WalkScale = 1;
    public RealTime CountDown = new RealTime{seconds=30};
    public int Priority;
    public bool Hide;
    public bool LoopAnimation = true;
    public bool NoSaveLoad;
    public bool DontSaveProgress;
    public GameObject CustomEffect;

    public ActionAudioSettings Audio;

    public NPCActionCondition[] Conditions;
    public NPCActionModifier[] Modifiers;
    public GameObject[] WayPoints;
    public InventoryItemBase[] CraftedItems;
    public InventoryItemBase[] ExpendItems;
    public NPCAction NextAction;
    
    public virtual UnityAction SetupAction(Npc _npc) {
        // Nothing happens until the returned delegate is invoked, so apartment props are read at
        // that moment.
        return () => {
                   if (_npc.apartment != null && ExpendItems != null && ExpendItems.Length > 0) {
                       var props = _npc.apartment.GetProps();
                       foreach (var item in ExpendItems) {
                           // A prop qualifies when one of its items has the expended item's name;
                           // for each expended entry only the first such prop has Remove called.
                           var p = props.FirstOrDefault(p1 => p1.Inventory.Count(i => i.name.Equals(item.name)) > 0);
                           if (p != null) {
                               p.Inventory.Remove(item);
                           }
                       }
                   }

                   if (Callback != null) {
                       Callback.Run(_npc, this);
                   }
               };
    }
    
    public virtual void CancelAction(Npc _npc) {}
    public virtual void PreAction(Npc _npc) {}

    public bool NoTarget() {
        // True when there are no waypoints, whether the array is null or empty.
        return WayPoints == null || WayPoints.Length == 0;
    }

    public bool IsImportant() {
        // Priority 2 and above is important; 0 and 1 are not.
        return Priority > 1;
    }

    public virtual Npc FindPartner(Npc _this) {
        // Default: no partner, and any partner is accepted; subclasses may override both.
        return null;
    }

    public virtual bool TryPartner(Npc _this, Npc _partner) {
        return true;
    }

    protected override void OnValidate() {
        base.OnValidate();
    }
}

namespace NPCCallbacks {
    public abstract class NPCActionCallback {
        public abstract void Run(Npc n, NPCAction a);
    }

    public class NPCDead : NPCActionCallback {
        /// <summary>
        /// Clears settler status and marks the NPC dead. Each other roomer is forced into the
        /// game's cry action, aimed at the nearest valid waypoint under the dead NPC, or no target
        /// if none. Police body removal then starts and the NpcDead quest condition fires.
        /// </summary>
        public override void Run(Npc n, NPCAction a) {
            n.Settler = false;
            n.Dead = true;
            if (n.apartment != null) {
                n.apartment.roomers.Where(npc => npc != n).Modify(npc => {
                    npc.ForceApplyAction(BalanceSingleton<GameSettings>.instance.m_CryAction,
                        n.transform.GetComponentsInChildren<WayPoint>().GetNearestValid(npc.transform.position, npc)?.transform
                    );
                });
            }

            Police.instance.StartRemoveBody(n);
            QuestManager.instance.InvokeCondition<NpcDead>(n);
        }
    }

    public class NPCKill : NPCActionCallback {
        public override void Run(Npc n, NPCAction a) {
            // The NPC is flagged as awaiting arrest before the police start it.
            n.WaitArrest = true;
            Police.instance.StartArrest(n);
        }
    }

    public class NPCAddPoster : NPCActionCallback {
        public override void Run(Npc n, NPCAction a) {
            // The target may be a waypoint, in which case its parent holds the PosterController.
            var target = n.Target;
            if (target.CompareTag("WayPoint")) {
                target = target.parent;
            }

            var posterPlace = target.GetComponent<PosterController>();
            if (!posterPlace.IsEmpty()) {
                posterPlace.TakePoster();
            }
			
            // An existing poster is taken down first. The first expended item is added; if it is
            // not furniture, the cast passes null.
            posterPlace.AddPoster(a.ExpendItems[0] as InventoryItemFurniture);
        }
    }

    public class NPCMoveOut : NPCActionCallback {
        public override void Run(Npc n, NPCAction a) {
            // The arrest is recorded in the dossier before the NPC moves out.
            Dossier.instance.Arrested(n);
            n.MoveOut();
        }
    }

    public class NPCPause : NPCActionCallback {
        public override void Run(Npc n, NPCAction a) {
            n.Settler = false;
        }
    }

    public class NPCDisable : NPCActionCallback {
        /// <summary>
        /// Sets alpha to zero, clears settler status and deactivates the GameObject before firing
        /// the NpcDisabled condition.
        /// </summary>
        public override void Run(Npc n, NPCAction a) {
            n.SetAlpha(0);
            n.Settler = false;
            n.gameObject.SetActive(false);
            QuestManager.instance.InvokeCondition<NpcDisabled>(n);
        }
    }

    public class NPCDisableAnimation : NPCActionCallback {
        public override void Run(Npc n, NPCAction a) {
            // Disables the child skeleton animation only when one exists.
            var anim = n.GetComponentInChildren<SkeletonAnimation>();
            if (anim) {
                anim.enabled = false;
            }
        }
    }

    public class NPCBreakDoor : NPCActionCallback {
        public override void Run(Npc n, NPCAction a) {
            // The door sits on the target's parent. It opens in the NPC-to-door direction and
            // closes at once, and a linked dark zone is shown after the door's close delay.
            var door = n.Target.parent.GetComponent<Door>();
            door.Open(door.transform.position - n.transform.position);
            door.Close();

            if (door.DarkZone) {
                door.DarkZone.DelayedShow(door.CloseDelay, null);
            }
        }
    }

    public class NPCFullaccess : NPCActionCallback {
        public override void Run(Npc n, NPCAction a) {
            // Grants the NPC's apartment access and full access, and full permission on every
            // door.
            n.apartment.FullAccess = true;
            n.apartment.Access = true;

            n.apartment.Doors.Modify(d => { d.FullPermission = true; });
        }
    }

    public class NPCChange : NPCActionCallback {
        public Npc Npc;
        public bool Settler;

        public override void Run(Npc n, NPCAction a) {
            // Applies Settler to the configured Npc field, not to the NPC passed to Run.
            Npc.Settler = Settler;
        }
    }
}
