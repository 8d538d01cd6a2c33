/*
 * Keeps MainCamera locked to one anchor transform from Cameras, chosen by Index, every LateUpdate,
 * including in edit mode. Animator states switch the anchor through the shared instance. While
 * this component is enabled, the parent RTSCameraController is disabled so the two do not both
 * move the camera.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FollowAnchor : MonoBehaviour
{
	public static FollowAnchor instance
	{
		get;
		private set;
	}

	public Transform MainCamera;

	public int Index = 0;
	public Transform[] Cameras;
	
	[ExecuteInEditMode]
	public void Current(int index)
	{
		Index = index;
	}

	void Start()
	{
		// Set in Start, so callers that reach instance earlier still see null.
		instance = this;
	}
	
	void OnEnable()
	{
		if (MainCamera == null)
		{
			return;
		}

		RTSCameraController controller = MainCamera.GetComponentInParent<RTSCameraController>();
		
		if (controller)
		{
			controller.enabled = false;
		}
	}

	void OnDisable()
	{
		if (MainCamera == null)
		{
			return;
		}

		RTSCameraController controller = MainCamera.GetComponentInParent<RTSCameraController>();
		
		if (controller)
		{
			controller.enabled = true;
		}
	}

	[ExecuteInEditMode]
	void LateUpdate()
	{
		// Index must lie within Cameras when the array is not empty, or the lookup throws.
		if (Cameras.Length > 0 && MainCamera != null)
		{
			MainCamera.position = Cameras[Index].position;
			MainCamera.rotation = Cameras[Index].rotation;
		}
	}
}
