// What the Game scene's builders hand on to each other, as the editor's cross-object references.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameRefs
{
    // --- ui (GameUi.cs) ---
    public SceneGui Gui;
    // --- world (GameWorld.cs) ---
    public Player Player;
    public List<Apartment> Apartments = new List<Apartment>();
    // --- quests (GameQuests.cs) ---
    public QuestManager Quests;
}
