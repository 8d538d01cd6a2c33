/*
 * Swings a door mesh around its Y axis, counting openers so the door shuts only after the last one
 * leaves. Open picks the swing side from the opener's sideways offset, and Close starts an
 * optional delay. Update animates toward the target angle while toggling the nav-mesh obstacle and
 * the collider layer. The class also animates a peep cone and saves the open count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Door : SelectableBehaviour, SaveLoadHandler
{
    public float AnimationSpeed = 300.0f;
    public float Angle = 90.0f;
    public float CloseDelay = 0.0f;

    public Transform DoorMesh = null;

    public GameObject PeepCone = null;
    public float PeepSpeed = 0.1f;

    public DarkZoneGameplay DarkZone = null;

    public bool FullAccess = false;

    private int m_OpenCounter = 0;
    private float m_Angle = 0.0f;
    private float m_Delay = 0.0f;

    private Collider m_DoorCollider;

    private Vector3 m_PeepConeTarget;
    private Vector3 m_PeepConeScale;

    private NavMeshObstacle m_Obstacle;

    [HideInInspector]
    public bool KnockKnock = false;

    public int NavigationMask;

    [HideInInspector]
    public int Settlers = 0;

    private bool m_FullPermission = false;

    private AudioSource m_AudioSource = null;

    /// <summary>
    /// Number of active openers. The setter clamps negatives to zero, so extra Close calls leave it
    /// at 0.
    /// </summary>
    private int OpenCounter
    {
        get { return m_OpenCounter; }
        set
        {
            m_OpenCounter = value;
            if (m_OpenCounter < 0)
                m_OpenCounter = 0;
        }
    }

    [HideInInspector]
    public bool FullPermission
    {
        get { return m_FullPermission || FullAccess; }
        set
        {
            m_FullPermission = value;
            if (value)
                Player.instance.AccessDoor(this);
            else
                Player.instance.DenyDoor(this);
        }
    }

    void Start()
    {
        m_DoorCollider = GetComponent<Collider>();
        if (PeepCone)
        {
            m_PeepConeScale = PeepCone.transform.localScale;
        }
        if (DoorMesh)
            m_Obstacle = DoorMesh.GetComponentInChildren<NavMeshObstacle>();

        m_AudioSource = GetComponent<AudioSource>();
    }

    void Update()
    {
        if (DoorMesh)
        {
            // The delay counts down only once no opener remains; while it stays positive, the door
            // keeps its open angle.
            if (OpenCounter == 0 && m_Delay > 0)
            {
                m_Delay -= Time.deltaTime;
            }

            float currentAngle = DoorMesh.transform.eulerAngles.y;
            // AnimationSpeed is in degrees per second: at 300 and 60 fps the mesh moves 5 degrees
            // a frame, so a 90 degree swing takes 18 frames.
            float angle = Mathf.MoveTowardsAngle(currentAngle, (OpenCounter > 0 || m_Delay > 0) ? m_Angle : 0, Time.deltaTime * AnimationSpeed);

            DoorMesh.transform.eulerAngles = new Vector3(0, angle, 0);
            bool isOpen = DoorMesh.transform.eulerAngles.magnitude > 0.1f;
            m_Obstacle.enabled = isOpen;
            m_DoorCollider.gameObject.layer = isOpen ? 2 : 0;
        }

        if (PeepCone && PeepCone.activeSelf)
        {
            Vector3 velocity = Vector3.zero;
            PeepCone.transform.localScale = Vector3.SmoothDamp(PeepCone.transform.localScale, m_PeepConeTarget, ref velocity, PeepSpeed);
        }
    }
    /// <summary>
    /// True only during the close delay, when no opener remains but the door still shows open.
    /// </summary>
    public bool IsVisualOpened()
    {
        return m_Delay > 0;
    }
    void Open()
    {
        Open(transform.position - transform.parent.position);
    }
    public void Open(Transform _opener)
    {
        Open(_opener.position - transform.position);
    }
    public void Open(Vector3 _direction)
    {
        // Only the sign of X matters; a direction with zero X is ignored and adds no opener.
        float x = Mathf.Abs(_direction.normalized.x);
        if (x > 0.000f)
        {
            // Side and sound are chosen only when the door is fully closed, so reopening during
            // the delay keeps the current side. Example: X 0.6 gives -90 and X -0.6 gives +90.
            if (OpenCounter == 0 && m_Delay <= 0)
            {
                m_Angle = Angle * (-_direction.normalized.x / x);
                if (m_CancelCallback != null)
                {
                    m_CancelCallback();
                    m_CancelCallback = null;
                }
                ActionAudioPlayer.PlayActionAudio(m_AudioSource, BalanceSingleton<GameSettings>.instance.DoorOpen.GetActionAudio(ActionAudio.AudioTags.Any), 0f, 0f);
            }
            OpenCounter += 1;
            
        }
    }

    private Action m_CancelCallback;
    public void ShowPeep(Action _hide_callback)
    {
        if(PeepCone)
        {
            PeepCone.SetActive(true);
            DarkZoneRenderer.instance.NeedRefresh = true;
            m_PeepConeTarget = m_PeepConeScale;
            PeepCone.transform.localScale = new Vector3(m_PeepConeScale.x, 0.1f, 0.1f);
            m_CancelCallback = _hide_callback;
        }
    }
    public void HidePeep()
    {
        if (PeepCone)
        {
            PeepCone.SetActive(false);
            DarkZoneRenderer.instance.NeedRefresh = true;
            m_PeepConeTarget = m_PeepConeScale;
            PeepCone.transform.localScale = m_PeepConeScale;
            m_CancelCallback = null;
        }
    }
    public void Close()
    {
        // Only the last closer starts the delay and schedules the close sound CloseDelay seconds
        // later.
        if (OpenCounter == 1)
        {
            m_Delay = CloseDelay;
            ActionAudioPlayer.PlayActionAudio(m_AudioSource, BalanceSingleton<GameSettings>.instance.DoorClose.GetActionAudio(ActionAudio.AudioTags.Any), CloseDelay, 0f);
        }
        OpenCounter -= 1;
    }
    public void Arrest()
    {
        // Forces every opener off at once but still lets the close delay play out; it also clears
        // settlers and inspector access.
        if(OpenCounter != 0)
        {
            OpenCounter = 0;
            m_Delay = CloseDelay;
        }
        Settlers = 0;
        FullAccess = false;
    }
    public bool IsOpened()
    {
        return OpenCounter > 0;
    }

    public void OnSave(Queue<object> data)
    {
        data.Enqueue(OpenCounter);
    }
    public void OnLoad(Queue<object> data)
    {
        int savedCount = (int)data.Dequeue();
        if (savedCount > 0)
        {
            // Open() picks the swing side from the offset to the parent and plays the open sound;
            // the saved count then replaces the counter.
            Open();
            OpenCounter = savedCount;
        }
    }
    public string HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject);
    }
}
