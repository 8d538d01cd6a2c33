/*
 * Exposes an inspector-set array of player actions; Update does nothing.
 */
using UnityEngine;

public class ActionsList : MonoBehaviour
{
    public PlayerAction[] Actions;

    void Update()
    {
    }
}
