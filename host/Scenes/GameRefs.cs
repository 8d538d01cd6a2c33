// What the Game scene's builders hand on to each other, as the editor's cross-object references.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameRefs
{
    // --- ui (GameUi.cs) ---
    public SceneGui Gui;
    public Toggle PauseToggle;                        // Player.Pause
    public RentWindow Rent;                           // Apartment.m_RentWindow
    public BillWindow Bill;                           // BillChecker.Window
    public Book Book;
    public IconsLayer Icons;
    public Yarn.Unity.Example.ExampleDialogueUI Dialogue; // with the DialogueRunner on the same object
    public TelegramsController Telegrams;             // Init: a quest's callback
    public WorktableTutorial WorktableTutorial;       // StartTutorial/EndTutorial: quest callbacks
    public MusicPlayer Music;                         // MusicShift/MusicUnshift: quest callbacks
    public System.Func<Transform, MailboxWindow> MailboxWindow; // builds the (inactive) window under the mailbox object
    public MailboxWindow MailWindow;                  // the window MailboxWindow built, with pages page0..page2
    public MailboxPage MailPage;                      // its first page (page0)
    public Button[] FloorButtons;                     // floors 0..4: world wires onClick → Player.MoveToFloor(i)
    // --- world (GameWorld.cs) ---
    public Player Player;
    public List<Apartment> Apartments = new List<Apartment>();      // by number: apartment_00 (the player's) .. apartment_03 (broken)
    public Dictionary<string, Npc> Npcs = new Dictionary<string, Npc>(); // by NPCData name: tenant_man, tenant_woman, candidate, Fat_Dealer, phone, cop_1, cop_2, doctor
    public Npc Candidate;                                           // the rent candidate (RentCandidates/candidate)
    public SearchableProps Wardrobe;                                // apartment_01's wardrobe (PropsSettings "wardrobe")
    public Dictionary<string, SearchableProps> Props = new Dictionary<string, SearchableProps>(); // "apartment_0N/sofa|wardrobe|shelf"
    public MailboxController Mailbox;
    public PosterController Poster;                                 // the stairwell's poster slot (floor 1)
    public GameObject Worktable, Phone;                             // in the player's flat
    // --- quests (GameQuests.cs) ---
    public QuestManager Quests;
}
