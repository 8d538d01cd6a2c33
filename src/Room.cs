/*
 * Tracks whether the player and how many NPCs are inside this room's box trigger, and links the
 * room to the Apartment above it. The player flag is left unchanged while spying is on.
 */
using UnityEngine;
using System.Linq;

public class Room : MonoBehaviour
{
    private Apartment m_Apartment;

    private bool m_PlayerWithin;
    /// <summary>
    /// Incremented on each NPC trigger enter and decremented on exit, so IsNpcWithin is true while
    /// any NPC overlaps.
    /// </summary>
    private int m_NpcWithin;

    private bool m_PlayerSpy;

    private void Start()
    {
        m_Apartment = GetComponentInParent<Apartment>();
    }

    public void PlayerSpy(bool spy)
    {
        m_PlayerSpy = spy;
    }

    public bool IsPlayerWithin()
    {
        return m_PlayerWithin;
    }

    public bool IsNpcWithin()
    {
        return m_NpcWithin > 0;
    }

    public bool Contains(Vector3 p)
    {
        // Tests against the collider's world-space axis-aligned bounds, not its rotated box.
        return GetComponent<BoxCollider>().bounds.Contains(p);
    }

    public Apartment apartment
    {
        get { return m_Apartment; }
    }

    private void PlayerEnter(bool enter)
    {
        
    }

    private void Update()
    {

    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("NPC"))
        {
            m_NpcWithin++;
        }
        // While spying, the player's entering and leaving don't change the within flag. The flag
        // checks also stop duplicate enters from firing twice.
        if (other.CompareTag("Player") && !m_PlayerSpy && !m_PlayerWithin)
        {
            m_PlayerWithin = true;

            PlayerEnter(m_PlayerWithin);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("NPC"))
        {
            m_NpcWithin--;
        }
        if (other.CompareTag("Player") && !m_PlayerSpy && m_PlayerWithin)
        {
            m_PlayerWithin = false;

            PlayerEnter(m_PlayerWithin);
        }
    }
}
