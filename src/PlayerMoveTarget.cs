/*
 * Replaces the base class's OnClick with an empty body, so a click runs no code here.
 */
using UnityEngine;

public class PlayerMoveTarget : BaseBehaviour
{
    protected override void OnClick(Vector3 pos)
    {
    }
}
