/*
 * An NPC action involving the player. SetupAction locks player movement and locks the camera onto
 * the NPC immediately. Its returned delegate restores both before running the base action.
 * PreAction turns the player toward the NPC and applies the configured player action. The offence
 * callbacks start a dialogue that, when it ends, restores normal music and sends the player out of
 * the NPC's apartment.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Random = UnityEngine.Random;


using NPCCallbacks;

public class NPCPlayerAction : NPCAction {
    public PlayerAction PlayerAction;

    public override UnityAction SetupAction(Npc _npc) {
        BehaviourSingleton<Player>.instance.LockMovement();

        RTSCameraController.instance.SetTarget(_npc.Anchor);
        RTSCameraController.instance.LockDrag = true;

        var action = base.SetupAction(_npc);
        // CancelAction releases the player and camera before the base delegate removes items and
        // runs the callback.
        return () => {
                   CancelAction(_npc);
                   action();
               };
    }

    public override void CancelAction(Npc _npc) {
        BehaviourSingleton<Player>.instance.UnlockMovement();

        RTSCameraController.instance.SetTarget(null);
        RTSCameraController.instance.LockDrag = false;
    }

    public override void PreAction(Npc _npc) {
        // With no player action configured, the player neither turns nor acts.
        if (PlayerAction != null) {
            Player.instance.RotateToTarget(_npc.transform);
            Player.instance.ApplyAction(null, PlayerAction, null, null);
        }
    }
}

namespace NPCCallbacks {
    public class PlayerOffence : NPCActionCallback {
        public static void PlayerOut(Npc n) {
            MusicPlayer.instance.PlayNormalTrack();
            // Only NPCs tagged NPC unlock the player and move them out of the apartment; music
            // resets in every case.
            if (n.CompareTag("NPC")) {
                Player.instance.UnlockMovement();
				Player.instance.MoveFromApartment(n.apartment);
            }
        }

        public override void Run(Npc n, NPCAction a) {
            Player.instance.StartDialogue(n.Data.offenceDialog, n, () => { PlayerOut(n); });
        }
    }
    
    public class PlayerOffenceCustom : NPCActionCallback {
        public string CustomDialogId;

        public override void Run(Npc n, NPCAction a) {
            Player.instance.StartDialogue(CustomDialogId, n, () => { PlayerOffence.PlayerOut(n); });
        }
    }
}
