using UnityEngine;
using System.Linq;
using InControl;

public class GamepadCameraController : MonoBehaviour
{
    public static GamepadCameraController instance { get; private set; }

    public int m_NpcNumber;
    public Transform m_SelectedObject;

    private bool m_Selected;

    void Start()
    {
        instance = this;
    }

    void LateUpdate()
    {
        if ((InputService.action.DPad && !GuiManager.instance.IsActivated()))
        {
            if (m_Selected)
                return;

            var moveX = InputService.action.DPadX;
            var moveY = InputService.action.DPadY;

            m_Selected = true;
            
            var dir = new Vector2((float)moveX, (float)moveY);
            SelectD(dir);
        }
        else if(!InputService.action.DPad)
        {
            m_Selected = false;
        }
    }

    private float Nearest( UnityEngine.Transform t )
    {
        var me = m_SelectedObject.transform.position;
        return UnityEngine.Vector3.Distance( t.position, me );
    }
    private float Farthest( UnityEngine.Transform t )
    {
        return -Nearest( t );
    }

    private static bool LeftRaycast(out RaycastHit _hit, Vector3 _pos)
    {
        var dir = _pos - Camera.main.transform.position;
        return Physics.Raycast(Camera.main.transform.position, dir, out _hit, float.PositiveInfinity, BehaviourSingleton<Player>.instance.Mask.value);
    }

    public bool InAngle( Transform _transform, Vector2 _dir )
    {
        if( !m_SelectedObject )
        {
            return false;
        }

        Vector2 selected = Camera.main.WorldToScreenPoint( m_SelectedObject.transform.position );
        Vector2 otherT = Camera.main.WorldToScreenPoint( _transform.position );

        var newDir = selected + _dir;

        var v2dir = newDir - selected;

        var v2other = otherT - selected;

        return Vector2.Angle(v2dir, v2other) <= 68;
    }

    public bool InAngle( Npc _npc, Vector2 _dir )
    {
        return InAngle( _npc.transform, _dir );
    }

    private bool InDirection( Transform _transform, Vector2 _dir)
    {
        if( !m_SelectedObject || m_SelectedObject == _transform )
            return false;

        bool horizontal = _dir.x != 0;
        bool positive = horizontal ? _dir.x > 0 : _dir.y > 0;

        Vector2 delta = new Vector2( horizontal ? _transform.position.x : _transform.position.y, horizontal ? m_SelectedObject.position.x : m_SelectedObject.position.y );

        return !positive ? delta.x < delta.y : delta.x >= delta.y;
    }

    public Transform FindNearestObject( Vector2 _dir )
	{
        bool horizontal = _dir.x != 0;

        var objects = InteractionArea.instance.GetColliders( horizontal ).Select( c => c.transform );

        var dirObj = objects.Where(t => InDirection( t, _dir ))
                            .OrderBy(t => Nearest( t )).FirstOrDefault();

        if( dirObj == null )
        {
            dirObj = objects.Where( t => InDirection( t, -_dir ) )
                            .OrderBy( t => horizontal ? Farthest( t ) : Nearest( t ) ).FirstOrDefault();
        }

		return dirObj;
	}

    public void SelectD( Vector2 _dir )
    {
        var target = FindNearestObject( _dir );

        if( target )
        {
            m_SelectedObject = target;
            RTSCameraController.instance.SmoothToTarget( BehaviourSingleton<Player>.instance.Anchor );
            InteractionArea.instance.SelectManually(m_SelectedObject.GetComponent<Collider>());
        }
    }

    public void Deselect()
    {
        m_SelectedObject = BehaviourSingleton<Player>.instance.transform;
    }
}
