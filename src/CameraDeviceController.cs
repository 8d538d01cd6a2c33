/*
 * Manages a device that can hold one spy camera. Placing an item turns on the child object in
 * CameraLevels that matches the item's Level. Removing the item turns that child off. Every change
 * marks the dark-zone renderer for a redraw. The state is saved as three queued values: active
 * flag, item name, collider enabled. Loading replays them in that order, finding the item again by
 * its asset name.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;
using System.Collections.Generic;

public class CameraDeviceController : SelectableBehaviour, IPointerEnterHandler, IPointerExitHandler, SaveLoadHandler
{
	public GameObject[] CameraLevels;

	public InventoryItemSpyDevice Preinstall;

	private InventoryItemSpyDevice m_Camera;

	private DarkZoneController m_DarkZone;

	private void Awake()
	{
		// Registered in Awake rather than Start so the save system can reach this object before it
		// first updates.
		SaveLoadManager.Handle(this);
	}

	private void Start()
	{
		if(Preinstall)
		{
			 SetCamera(Preinstall);
		}
	}

	/// <summary>
	/// Level is an index into CameraLevels; an out-of-range level returns false and changes
	/// nothing, not even m_Camera.
	/// </summary>
	public bool SetCamera(InventoryItemSpyDevice _item)
	{
		if(_item != null && _item.Level < CameraLevels.Length && _item.Level > -1)
		{
			CameraLevels[_item.Level].SetActive(true);
			m_Camera = _item;
			// Revealed zones change the mask, so the renderer rebuilds its command buffer before
			// the next frame.
			DarkZoneRenderer.instance.NeedRefresh = true;

			ActionAudioPlayer.PlayActionAudio(this);

			return true;
		}

		return false;
	}

	public int CurrentLevel()
	{
		if(m_Camera == null)
		{
			return -1;
		}

		return m_Camera.Level;
	}

	/// <summary>
	/// Expects a camera to be installed: m_Camera must be non-null, since its Level picks which
	/// child to hide.
	/// </summary>
	public InventoryItemSpyDevice RemCamera()
	{
		InventoryItemSpyDevice current = m_Camera;
		m_Camera = null;

		CameraLevels[current.Level].SetActive(false);
		DarkZoneRenderer.instance.NeedRefresh = true;

		return current;
	}

	private void Update()
	{

	}

	void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
	{
		OutlineSpriteRenderer.Select(this.gameObject);
	}

	void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
	{
		OutlineSpriteRenderer.Unselect(this.gameObject);
	}

	void SaveLoadHandler.OnSave(Queue<object> data)
	{
		data.Enqueue(this.gameObject.activeSelf);
		// The literal "null" marks an empty slot; OnLoad checks for this same string.
		data.Enqueue(m_Camera == null ? "null" : m_Camera.name);
		data.Enqueue(this.GetComponent<Collider>().enabled);
	}

	void SaveLoadHandler.OnLoad(Queue<object> data)
	{
		// The values are taken off the queue in the same order OnSave put them on.
		this.gameObject.SetActive((bool)data.Dequeue());

		// The current camera is taken down first, so its level object does not stay active under
		// the loaded one.
		if(m_Camera != null)
		{
			RemCamera();
		}

		string id = (string)data.Dequeue();
		if(id != "null")
		{
			// Searches every loaded InventoryItemSpyDevice, assets included, for one whose name
			// matches the saved id.
			if(!SetCamera(Resources.FindObjectsOfTypeAll<InventoryItemSpyDevice>().FirstOrDefault(i => i.name.Equals(id))))
			{
				Debug.LogError("Cannot load camera device " + id);
			}
		}
		this.GetComponent<Collider>().enabled = (bool)data.Dequeue();
	}

	string SaveLoadHandler.HandlerID()
	{
		return SaveLoadManager.GetUID(this.gameObject);
	}
}
