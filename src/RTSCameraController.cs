using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using InControl;

[ExecuteInEditMode]
public class RTSCameraController : MonoBehaviour, SaveLoadHandler
{
	public static RTSCameraController instance { get; private set; }
	
	public float DragSpeed = 1;
	public float SmoothTime = 1;
	public float ZMin;
	public float ZMax;
	public float ZMinLock;
	public float ZoomPower = 1;
	public float ScrollShift;
	public float ScrollSpeed = 1;
	public LayerMask BlockingMask;
	public float CurvePower = 1;
	public AnimationCurve Curve;
	public float CurvePowerH = 1;
	public AnimationCurve CurveH;
	public float CurveHTreshold;
	public bool BorderScroll;
	public Camera CameraObj;
	public GameObject LightZoneFocus;
	public Transform LockAnchor;
	
	private Vector2 m_CameraZ;
	private Vector2 m_CameraX;
	private Vector2 m_CameraY;
	private float m_LenghY;
	private float m_LenghX;
	private bool m_AutoZoom;
	private Action m_AutoZoomCallback;

	private Vector3 m_SmoothDamp;
	private bool m_StartDrag;
	private Vector3 m_MouseDownPosition;
	private Vector3 m_Velocity;
	private BoxCollider2D m_Box;
	private BoxCollider2D m_LockBox;
	[HideInInspector] public bool LockDrag;
	private Transform m_Target;

	private const float PINCH_DELTA_COEFFICIENT = 1f;

	void Awake()
	{
		SaveLoadManager.Handle( this );
	}

	void Start()
	{
		instance = this;

		var cam = GetComponentInChildren<Camera>();
		if(CameraObj == null)
		{
			CameraObj = cam;
		}

		m_CameraZ = new Vector2( ZMin, ZMax );

		var boxes = GetComponents<BoxCollider2D>();
		m_Box = boxes[0];
		m_LockBox = boxes[1];
		ApplyBox( m_Box );

		m_SmoothDamp = CameraObj.transform.localPosition;

		SmoothToTarget( BehaviourSingleton<Player>.instance.Anchor );
	}

	void ApplyBox( BoxCollider2D _box )
	{
		var size = _box.size;
		var offset = _box.offset;
		m_CameraX = new Vector2( -size.x / 2 + offset.x, size.x / 2 + offset.x );
		m_CameraY = new Vector2( -size.y / 2 + offset.y, size.y / 2 + offset.y );
		
		m_LenghY = size.y;
		m_LenghX = size.x;
	}

	void Update()
	{
		if( Input.GetKeyUp( KB.KC( KB.KeyTypes.CameraDrag ) ) )
		{
			m_StartDrag = false;

			GameCursors.instance.SetCursor( GameCursors.Types.Default );
		}

		if( IsAutoZoom() )
		{
			return;
		}

		if( IsBlocked() )
		{
			return;
		}

		if( Input.GetKeyDown( KB.KC( KB.KeyTypes.CameraDrag ) ) )
		{
			m_MouseDownPosition = Input.mousePosition;
			m_StartDrag = true;
		}
		else if( Input.GetKey( KB.KC( KB.KeyTypes.CameraDrag ) ) )
		{
			if(Vector3.Distance( m_MouseDownPosition, Input.mousePosition ) < EventSystem.current.pixelDragThreshold)
				return;

			if(m_StartDrag)
			{
				CameraDarg( m_MouseDownPosition - Input.mousePosition );
				m_MouseDownPosition = Input.mousePosition;

				GameCursors.instance.SetCursor( GameCursors.Types.HandWrapped );
			}
		}
		else
		{
			float moveX = 0;
			float moveY = 0;
			var delta = Time.unscaledDeltaTime;
			var ignoreGamePadInput = BehaviourSingleton<TimeManager>.instance.paused || !InputService.IsGamepad() || (GuiManager.instance && GuiManager.instance.IsActivated());

			if(Input.GetKey( KB.KC( KB.KeyTypes.CameraUp ) ) || Input.GetKey( KeyCode.UpArrow ) )
			{
				moveY += delta;
			}
			else if(!ignoreGamePadInput && !InputService.action.RightTrigger && InputService.action.RightStickY > 0.1f )
			{
				moveY += delta * InputService.action.RightStickY;
			}

			if(Input.GetKey( KB.KC( KB.KeyTypes.CameraDown ) ) || Input.GetKey( KeyCode.DownArrow ) )
			{
				moveY -= delta;
			}
			else if(!ignoreGamePadInput && !InputService.action.RightTrigger && InputService.action.RightStickY < -0.1f )
			{
				moveY += delta * InputService.action.RightStickY;
			}

			if(Input.GetKey( KB.KC( KB.KeyTypes.CameraRight ) ) || Input.GetKey( KeyCode.RightArrow ) )
			{
				moveX += delta;
			}
			else if(!ignoreGamePadInput && !InputService.action.RightTrigger && InputService.action.RightStickX > 0.1f )
			{
				moveX += delta * InputService.action.RightStickX;
			}

			if(Input.GetKey( KB.KC( KB.KeyTypes.CameraLeft ) ) || Input.GetKey( KeyCode.LeftArrow ) )
			{
				moveX -= delta;
			}
			else if(!ignoreGamePadInput && !InputService.action.RightTrigger && InputService.action.RightStickX < -0.1f )
			{
				moveX += delta * InputService.action.RightStickX;
			}

			if(!Mathf.Approximately(moveX, 0f) || !Mathf.Approximately(moveY, 0f))
			{
				PlayerActionsUI.instance.Hide(null);
			}

			m_SmoothDamp.x += moveX * DragSpeed;
			m_SmoothDamp.y += moveY * DragSpeed;
		}
	}

	private float CalcMaxZ()
	{
		return Math.Min( Curve.Evaluate( m_SmoothDamp.y / m_LenghY ) * CurvePower + m_CameraZ.y, 
			m_SmoothDamp.y < CurveHTreshold ? float.MaxValue : CurveH.Evaluate( m_SmoothDamp.x / m_LenghX ) * CurvePowerH + m_CameraZ.y );
	}

	void LateUpdate()
	{
		var mouseScroll = Input.mouseScrollDelta;

		var aspect = CameraObj.aspect;
		var fov = CameraObj.fieldOfView;

		var cameraPos = CameraObj.transform.localPosition;

		var ignoreGamePadInput = BehaviourSingleton<TimeManager>.instance.paused || !InputService.action.RightTrigger || !InputService.action.RightStickY;
		bool arrowInput = Input.GetKey(KeyCode.KeypadPlus) || Input.GetKey(KeyCode.KeypadMinus) || Input.GetKey(KeyCode.Equals) || Input.GetKey(KeyCode.Minus);

		if(IsAutoZoom())
		{
			var distance = cameraPos - m_SmoothDamp;

			if(Mathf.Abs( distance.magnitude ) < 0.1)
			{
				if(m_AutoZoomCallback != null)
				{
					m_AutoZoomCallback();
					m_AutoZoomCallback = null;
				}

				m_AutoZoom = false;
			}
		}
		else if(mouseScroll.magnitude != 0 || PinchDelta() != 0 || !ignoreGamePadInput || arrowInput)
		{
			if(!IsLayer())
			{
				float delta = 0;
				if(!ignoreGamePadInput)
				{
					delta = (float)InputService.action.RightStickY / 3;
				}
				else if(arrowInput)
				{
					delta = (Input.GetKey(KeyCode.KeypadPlus) || Input.GetKey(KeyCode.Equals)) ? 1f / ZoomPower : -1f / ZoomPower;
				}
				else
				{
					delta = mouseScroll.y;
				}

				var zoomDelta = (delta + PinchDelta()) * ZoomPower;
				var max = CalcMaxZ();
				zoomDelta = Mathf.Clamp( m_SmoothDamp.z + zoomDelta, m_CameraZ.x, max ) - m_SmoothDamp.z;

				m_SmoothDamp.z += zoomDelta;

				var ray = CameraObj.ScreenPointToRay( !m_Target ? Input.mousePosition : m_Target.position );
				var move = ray.GetPoint(-cameraPos.z + zoomDelta) - ray.GetPoint(-cameraPos.z);
				m_SmoothDamp.x += move.x;
				m_SmoothDamp.y += move.y;

				PlayerActionsUI.instance.Hide(null);
			}
		}

		if( m_Target )
		{
			SmoothToTarget( m_Target );
		}

		var tan = Mathf.Tan( Mathf.Deg2Rad * (fov / 2f) );

		float halfHeight = Mathf.Abs( m_SmoothDamp.z * tan );
		float tanWidth = tan * aspect;
		float halfWidth = Mathf.Abs( m_SmoothDamp.z * tanWidth );

		m_SmoothDamp.x = Mathf.Clamp( m_SmoothDamp.x, m_CameraX.x + halfWidth, m_CameraX.y - halfWidth );
		m_SmoothDamp.y = Mathf.Clamp( m_SmoothDamp.y, m_CameraY.x + halfHeight, m_CameraY.y - halfHeight );
		m_SmoothDamp.z = Mathf.Clamp( m_SmoothDamp.z, m_CameraZ.x, CalcMaxZ() );

		Vector3 velocity = Vector3.zero;
		CameraObj.transform.localPosition = Vector3.SmoothDamp( cameraPos, m_SmoothDamp, ref velocity, SmoothTime, Mathf.Infinity, Time.unscaledDeltaTime );
	}

	public void AutoZoom( Action _callback = null )
	{
		if(_callback != null)
		{
			m_AutoZoomCallback += _callback;
		}

		m_SmoothDamp.z = CalcMaxZ();
		m_AutoZoom = true;
	}

	public void SetTarget( Transform _target )
	{
		m_Target = _target;
	}

	public void SmoothToTarget( Transform _target )
	{
		var vec = _target.position - CameraObj.transform.parent.localPosition;
		m_SmoothDamp = new Vector3( vec.x, vec.y, m_SmoothDamp.z );

		LightZoneFocus.transform.position = _target.position;
	}

	public void BasementLock()
	{
		BehaviourSingleton<Player>.instance.LockMovement();
		SmoothToTarget(LockAnchor);
		AutoZoom(() =>
		{
       		ApplyBox( m_LockBox );
       		m_CameraZ.x = ZMinLock;
			m_CameraZ.y = ZMinLock + 0.2f;
       		BehaviourSingleton<Player>.instance.UnlockMovement();
       	});
		FloorSelector.instance.Lock = true;
	}

	public void BasementUnlock()
	{
		ApplyBox( m_Box );
		m_CameraZ.x = ZMin;
		m_CameraZ.y = ZMax;
		FloorSelector.instance.Lock = false;
	}

	void CameraDarg(Vector3 _delta)
	{
		if( IsBlocked() )
		{
			return;
		}

		if( IsAutoZoom() )
		{
			return;
		}

		var moveBy = CameraObj.ScreenToViewportPoint( _delta ) * DragSpeed;
		m_SmoothDamp.x += moveBy.x;
		m_SmoothDamp.y += moveBy.y;
	}

	void OnMouseOver()
	{
		if( !BorderScroll )
		{
			return;
		}

		if(LockDrag)
		{
			return;
		}

		if( IsAutoZoom() )
		{
			return;
		}

		var shift = CameraObj.ScreenToViewportPoint( Input.mousePosition );
		var clampedSpeed = ScrollSpeed + Time.deltaTime;
		float offsetX = 0;
		float offsetY = 0;
		if( shift.x <= ScrollShift ) offsetX -= clampedSpeed;
		if( shift.y <= ScrollShift ) offsetY -= clampedSpeed;
		if( shift.x >= 1f - ScrollShift ) offsetX += clampedSpeed;
		if( shift.y >= 1f - ScrollShift ) offsetY += clampedSpeed;

		m_SmoothDamp.x += offsetX;
		m_SmoothDamp.y += offsetY;
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.cyan;
		for( int i = 0; i < Curve.length - 1; i++ )
		{
			Gizmos.DrawLine( transform.position + new Vector3( 0, Curve.keys[i].time * m_LenghY, Curve.keys[i].value * CurvePower + ZMax ),
							transform.position + new Vector3( 0, Curve.keys[i + 1].time * m_LenghY, Curve.keys[i + 1].value * CurvePower + ZMax ) );
		}

		for( int i = 0; i < CurveH.length - 1; i++ )
		{
			Gizmos.DrawLine( transform.position + new Vector3( CurveH.keys[i].time * m_LenghX, 0, CurveH.keys[i].value * CurvePowerH + ZMax ),
							transform.position + new Vector3( CurveH.keys[i + 1].time * m_LenghX, 0, CurveH.keys[i + 1].value * CurvePowerH + ZMax ) );
		}

		Gizmos.color = Color.red;
		Gizmos.DrawLine( transform.position + new Vector3( -m_LenghX / 2, CurveHTreshold, ZMax ),
						transform.position + new Vector3( m_LenghX / 2, CurveHTreshold, ZMax ) );
	}

	private bool IsAutoZoom()
	{
		return m_AutoZoom;
	}

	private bool IsLayer()
	{
		if( CursorLocker.instance.CursorDisabled )
			return false;

		PointerEventData pointerData = new PointerEventData( EventSystem.current )
		{
			position = Input.mousePosition
		};

		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll( pointerData, results );

		foreach( RaycastResult result in results )
		{
			if( ( 1 << result.gameObject.layer & BlockingMask.value ) != 0 )
				return true;
		}

		return false;
	}

	private bool IsBlocked()
	{
		if( EventSystem.current == null )
			return LockDrag;

        return LockDrag || IsLayer();
	}

	#region Save with memory

	void SaveLoadHandler.OnSave( Queue<object> data )
	{
		data.Enqueue(CameraObj.transform.localPosition);
		data.Enqueue(m_CameraX);
		data.Enqueue(m_CameraY);
		data.Enqueue(m_LenghY);
		data.Enqueue(m_CameraZ.x);
		data.Enqueue(m_CameraZ.y);
	}

	void SaveLoadHandler.OnLoad( Queue<object> data )
	{
		CameraObj.transform.localPosition = (Vector3)data.Dequeue();
		m_SmoothDamp = CameraObj.transform.localPosition;
		m_CameraX = (Vector2)data.Dequeue();
		m_CameraY = (Vector2)data.Dequeue();
		m_LenghY = (float)data.Dequeue();
		m_CameraZ.x = (float)data.Dequeue();
		m_CameraZ.y = (float)data.Dequeue();
	}

	string SaveLoadHandler.HandlerID()
	{
		return SaveLoadManager.GetUID( gameObject );
	}

	#endregion

	private float PinchDelta()
	{
		var delta = 0f;

		if(Input.touchCount == 2)
		{
			var touch1 = Input.GetTouch(0);
			var touch2 = Input.GetTouch(1);

			// Find the position in the previous frame of each touch.
			Vector2 touchZeroPrevPos = touch1.position - touch1.deltaPosition;
			Vector2 touchOnePrevPos = touch2.position - touch2.deltaPosition;

			// Find the magnitude of the vector (the distance) between the touches in each frame.
			float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			float touchDeltaMag = (touch1.position - touch2.position).magnitude;

			// Find the difference in the distances between each frame.
			delta = touchDeltaMag - prevTouchDeltaMag;
		}

		return delta * PINCH_DELTA_COEFFICIENT;
	}
}
