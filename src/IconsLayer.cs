/*
 * Keeps UI icons, off-screen pointers and one NPC name label pinned to world transforms on a
 * canvas. Registered icons are reparented under this layer and moved every LateUpdate to the main
 * camera's projection of their anchor plus offset. Pointers are cloned from a template and shown
 * only while their anchor projects outside the canvas, clamped inside a border inset and rotated
 * toward the target. Icon and pointer dictionaries are keyed by the RectTransform, with Data
 * pairing anchor and offset.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class IconsLayer : MonoBehaviour
{
	public BubbleController Bubbles;
	public RectTransform QuestGiverIcon;
	public Image Pointer;
	public RectTransform Center;
	public RectOffset BorderOffset;
	public GameObject NpcName;
	public static IconsLayer instance;
	public bool Enable = true;

	Canvas m_Canvas;
	Dictionary<RectTransform, Data> m_Icons = new Dictionary<RectTransform, Data>();
	Dictionary<RectTransform, Data> m_Pointers = new Dictionary<RectTransform, Data>();

	GameObject m_NpcName;
	KeyValuePair<RectTransform, Data> m_NpcNameData;

	Camera m_MainCamera;
	/// <summary>
	/// Caches Camera.main and looks it up again once the cached camera has been destroyed.
	/// </summary>
	Camera GetMainCamera()
	{
		if (!m_MainCamera)
			m_MainCamera = Camera.main;
		return m_MainCamera;
	}

	void Awake()
	{
		instance = this;
	}

	void Start () {
		m_Canvas = GetComponent<Canvas>();
	}

	public BubbleController CreateBubbles()
	{
		return Instantiate(Bubbles).GetComponent<BubbleController>();
	}

	void OnDestroy()
	{
		instance = null;
		m_Icons.Clear();
		m_Pointers.Clear();
	}
	
	/// <summary>
	/// Runs in LateUpdate so projections use this frame's final transform positions.
	/// </summary>
	void LateUpdate ()
	{
		foreach (var icon in m_Icons)
		{
			SetIconPos(icon);
		}

		foreach (var pointer in m_Pointers)
		{
			Vector3 position = GetMainCamera().WorldToScreenPoint(pointer.Value.Anchor.position);

			//fix for objects in oposite int the main camera
			if (position.z < 0.0f)
				position = -position;

			// Example with a 1920-wide canvas and 40 px left and right borders: a target at x -300
			// is drawn at 40, one at 2500 at 1880.
			Rect pixelRect = m_Canvas.pixelRect;
			if (!pixelRect.Contains(position))
			{
				var x = Mathf.Clamp(position.x, BorderOffset.left, m_Canvas.pixelRect.width - BorderOffset.right);
				var y = Mathf.Clamp(position.y, BorderOffset.bottom, m_Canvas.pixelRect.height - BorderOffset.top);
				pointer.Key.anchoredPosition = new Vector2(x, y);

				// Child 0 turns to face from the clamped pointer toward the target's real screen
				// point.
				Vector2 delta = position - pointer.Key.position;
				pointer.Key.GetChild(0).rotation = Quaternion.Euler(0, 0, Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg);
				pointer.Key.gameObject.SetActive(true);
			}
			else
			{
				pointer.Key.gameObject.SetActive(false);
			}
		}

		if (m_NpcName)
		{
			Vector3 position = GetMainCamera().WorldToScreenPoint(m_NpcNameData.Value.Anchor.position + m_NpcNameData.Value.Delta);
			m_NpcNameData.Key.position = new Vector3(position.x, position.y);
		}
	}

	public void AddIcon(RectTransform _icon)
	{
		AddIcon(_icon, _icon.parent);
	}

	public void AddIcon(RectTransform _icon, Transform _anchor)
	{
		AddIcon(_icon, _anchor, Vector3.zero);
	}

	/// <summary>
	/// Dictionary.Add throws if the icon is already registered; while Enable is false the icon is
	/// neither moved nor registered.
	/// </summary>
	public void AddIcon(RectTransform _icon, Transform _anchor, Vector3 _delta)
	{
		if (_icon == null)
			return;

		if (Enable)
		{
			KeyValuePair<RectTransform, Data> data = new KeyValuePair<RectTransform, Data>(_icon, new Data(_anchor, _delta));
			m_Icons.Add(data.Key, data.Value);

		    _icon.SetParent(transform);

            SetIconPos(data);
		}
	}

	void SetIconPos(KeyValuePair<RectTransform, Data> icon)
	{
		Vector3 position = GetMainCamera().WorldToScreenPoint(icon.Value.Anchor.position + icon.Value.Delta);
		icon.Key.anchoredPosition = new Vector2(position.x, position.y);
	}

	public void AddPointer(Sprite _icon, Transform _anchor)
	{
		if (_icon == null)
			return;

		if (Enable)
		{
			Image pointer = Instantiate(Pointer);
			pointer.sprite = _icon;
			RectTransform rectTransform = pointer.rectTransform;
			rectTransform.SetParent(transform);
			rectTransform.localPosition = Vector3.zero;
			rectTransform.localRotation = Quaternion.identity;

			m_Pointers.Add(rectTransform, new Data(_anchor, Vector3.zero));
		}
	}

	/// <summary>
	/// Only unregisters; the icon object stays where it was last placed.
	/// </summary>
	public void RemoveIcon(RectTransform _icon)
	{
		m_Icons.Remove(_icon);
	}

	/// <summary>
	/// Also destroys the icon, and only when both the icon and the anchor match.
	/// </summary>
	public void RemoveIcon(RectTransform _icon, Transform _anchor)
	{
		KeyValuePair<RectTransform, Data> data = m_Icons.FirstOrDefault(p => (p.Value.Anchor == _anchor && p.Key == _icon));
		if (data.Key != null)
		{
			m_Icons.Remove(data.Key);
			data.Key.gameObject.SetActive(false);
			Destroy(data.Key.gameObject);
		}
		else
		{
			Debug.LogError("can't find icon");
		}
	}

	/// <summary>
	/// Removes only the first pointer for the anchor; any others for the same anchor remain.
	/// </summary>
	public void RemovePointer(Transform _anchor)
	{
		KeyValuePair<RectTransform, Data> data = m_Pointers.FirstOrDefault(p => (p.Value.Anchor == _anchor));
		if (data.Key != null)
		{
			m_Pointers.Remove(data.Key);
			data.Key.gameObject.SetActive(false);
			Destroy(data.Key.gameObject);
		}
		else
		{
			Debug.LogError("can't find pointer");
		}
	}

	/// <summary>
	/// Returns null when no pointer tracks the anchor, since FirstOrDefault then yields a pair with
	/// a null key.
	/// </summary>
	public GameObject GetPointer(Transform _anchor)
	{
		var pointer = m_Pointers.FirstOrDefault(p => (p.Value.Anchor == _anchor)).Key;
		return pointer != null ? pointer.gameObject : null;
	}

	/// <summary>
	/// Keeps a single label: the copy goes under the template's parent and follows a point 0.1
	/// units below the NPC's origin.
	/// </summary>
	public void ShowNpcName(Npc npc)
	{
		if (m_NpcName)
			HideNpcName();

		m_NpcName = Instantiate(NpcName);
		m_NpcName.GetComponent<Text>().text = string.Format("{0} {1}", LC.T(npc.Data.FirstName, false), LC.T(npc.Data.LastName, false));
		m_NpcNameData = new KeyValuePair<RectTransform, Data>(m_NpcName.GetComponent<RectTransform>(), new Data(npc.transform, new Vector3(0f, -0.1f, 0f)));
		m_NpcName.transform.SetParent(NpcName.transform.parent);
		m_NpcName.gameObject.SetActive(true);
	}

	/// <summary>
	/// The reference stays set but tests false once Unity has destroyed the object, which stops
	/// LateUpdate from moving it.
	/// </summary>
	public void HideNpcName()
	{
		if (m_NpcName)
		{
			m_NpcName.gameObject.SetActive(false);
			Destroy(m_NpcName);
		}
	}

	/// <summary>
	/// Anchor transform plus a world-space offset added before projection.
	/// </summary>
	struct Data
	{
		public Transform Anchor;
		public Vector3 Delta;

		public Data(Transform _anchor, Vector3 _delta)
		{
			Anchor = _anchor;
			Delta = _delta;
		}
	}
}
