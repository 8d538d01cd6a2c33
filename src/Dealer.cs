/*
 * Opens the shop window for this object's Npc when dialogue issues the show_dealer_inventory
 * command. It subscribes to the static event in Start and unsubscribes in OnDestroy.
 */
using UnityEngine;
using Yarn.Unity.Example;

public class Dealer : MonoBehaviour {

    Npc m_Npc;

    public float GodMoodEffect = 50f;
    public float BadMoodEffect = 50f;

    void Start()
    {
        ExampleDialogueUI.CommandEvent += OnMessageEventHandler;

        m_Npc = GetComponent<Npc>();    
    }

    void OnDestroy()
    {
        // The event is static, so a destroyed dealer would stay subscribed without this.
        ExampleDialogueUI.CommandEvent -= OnMessageEventHandler;
    }

    void OnMessageEventHandler(string command, string[] args)
    {
        if (command == "show_dealer_inventory")
        {
            BehaviourSingleton<SceneGui>.instance.ShowNpcShopWindow(m_Npc);
        }
    }
}
