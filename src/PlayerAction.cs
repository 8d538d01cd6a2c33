/*
 * Holds the settings for one player action: its button icons and text, how long it runs, its
 * audio, its activity states, and the callback that decides whether it is available and runs it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerAction : BalanceObject
{

    public string Id;

    public Sprite Icon;
    public Sprite MarkIcon;

    public string Description;

    /// <summary>
    /// The action menu sets its progress animation speed to 1 / Duration, so 2 seconds plays at
    /// half speed.
    /// </summary>
    public float Duration = 1f;
    public bool Loop = true;

    public Player.ActivityState Action;

    public Player.ActivityState State;

    public bool Guilty;

    public ActionAudioSettings Audio;

    public Dictionary<ChaptersSettings.Chapters, ActionAudioSettings> ChaptersAudio;

    public ActionAudioSettings CompleteAudio;

    public bool IsVisible { get; private set; }

    public InventoryItemBase Item;

    public Player.PlayerActionCallback Callback;

    public GameObject Waypoint;

    public bool CheckMissingItem;

    public bool BlockClicks;
}
