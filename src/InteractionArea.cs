/*
 * Picks the nearby object the player can interact with when the mouse is not in use, outlines the
 * candidates and keeps a gamepad prompt icon over the chosen one. Each frame, Update rebuilds the
 * candidate list from a box overlap plus a line-of-sight test. It then either keeps a manually
 * chosen target or takes the nearest one. MoveButtonToObject and SelectObject record the target's
 * transform, mesh and selection flag, and LateUpdate reads these to project the icon onto the
 * screen. Start must run first, because the label text is looked up there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class InteractionArea : MonoBehaviour
{
    private Collider m_Current;
    /// <summary>
    /// When true, Update keeps the target set by SelectManually instead of switching to the nearest
    /// collider.
    /// </summary>
    private bool m_ManualMode;
    public RectTransform m_IconValue;
    public Transform m_Transform;
    public LayerMask InteractionMask;
    private Text m_ObjectName;
    private bool m_Selected;
    private MeshFilter m_MeshFilter;

    public static InteractionArea instance { get; private set; }

    private void Start ()
    {
	    instance = this;
        m_ObjectName = m_IconValue.Find("obj_name").GetComponent<Text>();
	}

    readonly List<Collider> m_Colliders = new List<Collider>();
    readonly string[] ViewTags = {"NPC", "Poster", "Door", "Props", "Camera"};

    private void Update ()
    {
        if (InputService.IsMouse())
        {
            return;
        }

        // Removes outlines from the previous frame's set before clearing it, so objects that left
        // range or sight lose their outline.
        foreach (var col in m_Colliders)
        {
            Deselect(col);
        }

        m_Colliders.Clear();
	    m_Colliders.AddRange(FindVisibleObjects());
        m_Colliders.Modify(col =>
        {
            Select(col);
	    });

	    if (m_Colliders.Count > 0)
	    {
	        if (m_ManualMode)
	        {
	            // A manual target that has left the visible set ends manual mode; on the next
	            // frame the nearest collider is picked instead.
	            if (!m_Colliders.Contains(m_Current))
	            {
	                ManualSelection(false);
                    DeselectCurrent();
	            }
                else
                {
                    MoveButtonToObject();
                }
	        }
            else
            {
                var col = GetNearest();
                if (col)
                {
                    m_Current = col;

                    MoveButtonToObject();
                    SelectObject(true);
                }
                else
                {
                    DeselectCurrent();
                }
            }
	    }
        else
	    {
            DeselectCurrent();
	    }
    }

    private void DeselectCurrent()
    {
        if (m_Current)
        {
            Deselect(m_Current);
        }

        SelectObject(false);
        m_Current = null;
    }

    private static bool IsValidObject(Collider _collider)
    {
        if (_collider.CompareTag("NPC"))
        {
            var npc = _collider.GetComponent<Npc>();

            return npc.IsAvailable() && npc.IsVisible();
        }

        return true;
    }

    private IEnumerable<Collider> FindVisibleObjects ()
    {
        RaycastHit hit;

        // Box centred 2 units above the player with half extents (3, 2, 5), so it spans 6 by 4 by
        // 10 units and reaches from the player's height up to 4 units above it.
        var colliders = Physics.OverlapBox(Player.instance.transform.position + new Vector3(0, 2, 0), new Vector3(3, 2, 5), Quaternion.identity, (int)InteractionMask);

        // Keeps colliders that have a listed tag, pass IsValidObject and are in line of sight. A
        // linecast from the player to 0.5 above the object must either hit that object first or
        // hit nothing. Triggers count as blockers because of QueryTriggerInteraction.Collide. The
        // query is lazy, so each enumeration repeats the physics calls.
        return
            from o in colliders
            where
            ViewTags.Contains(o.tag) && IsValidObject(o) &&
            (Physics.Linecast(Player.instance.transform.position, o.transform.position + new Vector3(0, 0.5f), out hit, Physics.DefaultRaycastLayers,
                QueryTriggerInteraction.Collide) &&
             hit.collider == o || !Physics.Linecast(Player.instance.transform.position,
                 o.transform.position + new Vector3(0, 0.5f), out hit, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Collide))
            select o;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        var visible = FindVisibleObjects().ToArray();
        visible.Modify(col => { Gizmos.DrawCube(col.transform.position, Vector3.one / 2); });

        if (visible.Any())
        {
            Gizmos.color = Color.blue;

            Gizmos.DrawLine(Player.instance.transform.position, visible[0].transform.position + new Vector3(0, 0.5f));
        }
    }

    public void ManualSelection(bool _status)
    {
        m_ManualMode = _status;
    }

    /// <summary>
    /// Walking into an NPC's trigger ends manual mode, so the nearest object is picked again.
    /// </summary>
    private void OnTriggerEnter (Collider _collider)
    {
        if (_collider.GetComponent<Npc>())
	    {
            m_ManualMode = false;
	    }
    }

    public void SelectManually(Collider _collider)
    {
        m_ManualMode = true;
        m_Current = _collider;

        MoveButtonToObject();
        SelectObject(true);
    }

    private static void Select(Collider _collider)
    {
        if (!_collider)
        {
            return;
        }

        var selectable = _collider.GetComponentInChildren<SelectableBehaviour>();
        if (selectable)
        {
            selectable.Select();
        }
    }

    /// <summary>
    /// Caches the target's transform and mesh for LateUpdate, then sets the label. NPCs get their
    /// name through IconsLayer, props with SearchableProps get their translated name, and anything
    /// else gets an empty label.
    /// </summary>
    public void MoveButtonToObject()
    {
        IconsLayer.instance.HideNpcName();

        m_Transform = m_Current.transform;
        m_MeshFilter = m_Current.GetComponentInChildren<MeshFilter>();

        m_ObjectName.text = string.Empty;

        if (m_Transform.CompareTag("NPC"))
        {
            IconsLayer.instance.ShowNpcName(m_Transform.GetComponentInChildren<Npc>());
        }
        else
        {
            var behaviour = m_Current.gameObject.GetComponent<SearchableProps>();
            if (behaviour)
            {
                m_ObjectName.text = LC.T(behaviour.GetName());
            }
        }
    }
    /// <summary>
    /// Retargets only the icon position; m_Current, the label and the selection flag stay as they
    /// were.
    /// </summary>
    public void MoveButtonToObject(Transform _object)
    {
        m_Transform = _object;
        m_MeshFilter = _object.GetComponentInChildren<MeshFilter>();
    }

    public void SelectObject(bool _select)
    {
        // Outside gamepad mode, m_Selected is not changed and the guide is neither shown nor
        // hidden.
        if (!InputService.IsGamepad())
        {
            return;
        }

        m_Selected = _select;

        var guide = m_IconValue.gameObject.GetComponent<GamepadGuide>();
        if (guide)
        {
            guide.Show(_select,true,false);
        }
    }

    private void LateUpdate()
    {
        // LateUpdate runs after every Update, so the icon follows the target chosen this frame.
        if (m_Selected)
        {
            var position = m_Transform.position;

            if (m_MeshFilter)
            {
                // Mesh bounds are in the mesh's local space, so this offset ignores the object's
                // scale: a mesh whose top is at y = 2 puts the icon 2.2 above the pivot.
                position.y += m_MeshFilter.sharedMesh.bounds.max.y*1.1f;
                position.z += m_MeshFilter.sharedMesh.bounds.max.z;
            }
            else
            {
                // Without a mesh, 90% of the collider's world-space height is used instead.
                position.y += m_Current.bounds.size.y*0.9f;
            }
            
            var screenPoint = Camera.main.WorldToScreenPoint(position);
            m_IconValue.position = new Vector3(screenPoint.x, screenPoint.y, 0);
        }
    }

    private static void Deselect(Collider _collider)
    {
        if (_collider)
        {
            var selectable = _collider.GetComponentInChildren<SelectableBehaviour>();
            if (selectable)
            {
                selectable.Deselect();
            }

            IconsLayer.instance.HideNpcName();
        }
    }

    private Collider GetNearest()
    {
        // Distance is measured to Player.Anchor, not to the player transform used for the overlap
        // box; the result is null for an empty list.
        return (
            from c in m_Colliders
            orderby Vector3.Distance(c.gameObject.transform.position, Player.instance.Anchor.position)
            select c
        ).FirstOrDefault();
    }

    public IEnumerable<Collider> GetColliders(bool horizontalDirection)
    {
        return m_Colliders.Where(c => IsColliderAvailable(c, horizontalDirection));
    }

    /// <summary>
    /// Vertical moves (false) keep colliders whose Camera tag differs from the current target's,
    /// and horizontal moves keep those on the same side. Example: if the current target is tagged
    /// Camera and horizontalDirection is true, only Camera colliders are returned, the current one
    /// included. m_Current must be set.
    /// </summary>
    private bool IsColliderAvailable(Collider collider, bool horizontalDirection)
    {
        bool currentIsCamera = m_Current.tag.Equals("Camera");
        bool colliderTagIsCamera = collider.tag.Equals("Camera");

        bool tagsDiffer = currentIsCamera ^ colliderTagIsCamera;
        return !horizontalDirection ? tagsDiffer : !tagsDiffer;
    }

    public Collider GetCurrentObject()
    {
        // Unity's overloaded bool test turns a destroyed collider into a real null for callers.
        return m_Current ? m_Current : null;
    }
}
