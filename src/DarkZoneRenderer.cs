/*
 * Draws the dark-zone overlay for the camera it sits on through a command buffer inserted before
 * opaque image effects. Dark-zone objects register through the static Add and Rem. Any change to
 * the list, or to the enabled flag, sets NeedRefresh. OnPreRender then rebuilds the buffer at most
 * once before this camera renders. The rebuild clears a temporary texture to white and draws each
 * zone's "light_zone" child meshes into it with LightMask. It then draws each zone's mesh, scaled
 * to its BoxCollider, onto the camera target.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections.Generic;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class DarkZoneRenderer : MonoBehaviour
{
	public static DarkZoneRenderer instance
	{
		get;
		private set;
	}

	/// <summary>
	/// Both static entry points do nothing when no renderer exists yet, so a zone that registers
	/// before Awake runs is not recorded.
	/// </summary>
	public static void Add(GameObject _obj)
	{
		if (instance)
		{
			instance.AddObj(_obj);
		}
	}

	public static void Rem(GameObject _obj)
	{
		if (instance)
		{
			instance.RemObj(_obj);
		}
	}
	
	public bool UseZ = false;
	public Material LightMask;
	public float BlurSize = 2.0f;

	[HideInInspector]
	public bool NeedRefresh = false;

	private CommandBuffer m_CommandBuffer;
	private Material m_BlurMaterial;
	private List<GameObject> m_Objects = new List<GameObject>();

	private bool m_Enable = true;

	public void Enable(bool enable)
	{
		m_Enable = enable;
		NeedRefresh = true;
	}

	private void AddObj(GameObject _obj)
	{
		// Keeps each object at most once, so repeated Show calls cannot draw a zone twice.
		if(m_Objects.Contains(_obj))
		{
			return;
		}

		m_Objects.Add(_obj);
		NeedRefresh = true;
	}

	private void RemObj(GameObject _obj)
	{
		m_Objects.Remove(_obj);
		NeedRefresh = true;
	}
	
	private void Awake()
	{
		instance = this;
	}
	
	private void Start()
	{

	}
	
	private void Update()
	{
		// Debug builds only: X switches the overlay off or on.
		if(Debug.isDebugBuild && Input.GetKeyDown(KeyCode.X))
		{
			m_Enable = !m_Enable;
			NeedRefresh = true;
		}
	}

	private void Refresh()
	{
		if(m_CommandBuffer == null)
		{
			m_CommandBuffer = new CommandBuffer();
			m_CommandBuffer.name = "DarkZone";
			
			// The buffer is attached to the camera once and then cleared and refilled, so it is
			// never added twice.
			this.GetComponent<Camera>().AddCommandBuffer(CameraEvent.BeforeImageEffectsOpaque, m_CommandBuffer);
		}
		else
		{
			m_CommandBuffer.Clear();
		}

		if(!m_Enable)
		{
			// When disabled, the buffer stays empty, so nothing is drawn.
			return;
		}
		
		if(m_BlurMaterial == null)
		{
			m_BlurMaterial = new Material(Shader.Find("Hidden/SeparableGlassBlur"));
		}

		var cb = m_CommandBuffer;
		int tmp = Shader.PropertyToID("_DarkZoneTemp");
		// Width and height of -1 size the temporary texture to the camera's pixel size.
		cb.GetTemporaryRT(tmp, -1, -1);

		if(UseZ)
		{
			// Binding the camera target as depth lets the light-zone draws be depth-tested against
			// the scene.
			cb.SetRenderTarget(tmp, BuiltinRenderTextureType.CameraTarget);
		}
		else
		{
			cb.SetRenderTarget(tmp);
		}

		// Clears only colour, to white, and leaves depth untouched.
		cb.ClearRenderTarget(false, true, Color.white);
		
		foreach(GameObject obj in m_Objects)
		{
			MeshRenderer[] renderers = obj.GetComponentsInChildren<MeshRenderer>();

			foreach(MeshRenderer r in renderers)
			{
				// Only child renderers named exactly "light_zone" go into the mask.
				if(r.name == "light_zone")
				{
					cb.DrawRenderer(r, LightMask);
				}
			}
		}

		cb.SetRenderTarget(BuiltinRenderTextureType.CameraTarget);
		
		foreach (GameObject obj in m_Objects)
		{
			BoxCollider box = obj.GetComponent<BoxCollider>();
			
			if(box)
			{
				// The unit mesh is placed at the box centre in world space, turned by the object's
				// rotation, and scaled to the box size times the object's scale. A zone without a
				// BoxCollider is skipped.
				cb.DrawMesh(
					obj.GetComponent<MeshFilter>().sharedMesh,
					Matrix4x4.TRS(obj.transform.TransformPoint(box.center), obj.transform.rotation, Vector3.Scale(box.size, obj.transform.lossyScale)),
					obj.GetComponent<MeshRenderer>().sharedMaterial);
			}
		}

		cb.ReleaseTemporaryRT(tmp);
	}

	private void OnPreRender()
	{
		if(NeedRefresh)
		{
			NeedRefresh = false;
			Refresh();
		}
	}
}
