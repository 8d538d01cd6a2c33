/*
 * A GamepadGuide whose IsSelectable check always returns true.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SelectableGuide : GamepadGuide
{

    protected override bool IsSelectable()
    {
        return true;
    }
}
