/*
 * Manages one wall slot for a poster. AddPoster instantiates the item's prefab under Content, and
 * TakePoster destroys that object and returns the item. The slot registers itself with
 * SaveLoadManager. It saves either the poster's asset name or the string "null", and loading
 * rebuilds the slot from that value.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PosterController : SelectableBehaviour, SaveLoadHandler
{
  public GameObject Content;
  private InventoryItemFurniture m_Poster;

  public Sprite Icon
  {
    get
    {
      return this.m_Poster.icon;
    }
  }

  private void Awake()
  {
    SaveLoadManager.Handle(this);
  }

  private void Start()
  {
  }

  private void Update()
  {
  }

  public bool IsEmpty()
  {
    // A slot with no poster item counts as empty.
    return this.m_Poster == null;
  }

  public void AddPoster(InventoryItemFurniture _poster)
  {
    GameObject visual = Object.Instantiate<GameObject>(_poster.Prefab);
    visual.transform.SetParent(this.Content.transform);
    visual.transform.localPosition = Vector3.zero;
    this.m_Poster = _poster;
  }

  public InventoryItemFurniture TakePoster()
  {
    // The poster's visual is expected to be Content's first child, as placed by AddPoster.
    Object.Destroy(this.Content.transform.GetChild(0).gameObject);
    InventoryItemFurniture poster = this.m_Poster;
    this.m_Poster = null;
    return poster;
  }

  void SaveLoadHandler.OnSave(Queue<object> data)
  {
    if (this.IsEmpty())
      data.Enqueue("null");
    else
      data.Enqueue(this.m_Poster.name);
  }

  void SaveLoadHandler.OnLoad(Queue<object> data)
  {
    // An existing poster is removed before loading, so a slot never ends up with two visuals.
    if (!this.IsEmpty())
      this.TakePoster();
    string name = (string) data.Dequeue();
    if (name == "null")
      return;
    // The item is looked up by name across every loaded InventoryItemFurniture asset, and the
    // first match is used.
    this.AddPoster(Resources.FindObjectsOfTypeAll<InventoryItemFurniture>().FirstOrDefault(i => i.name.Equals(name)));
  }

  string SaveLoadHandler.HandlerID()
  {
    // The save key comes from SaveLoadManager.GetUID for this GameObject.
    return SaveLoadManager.GetUID(this.gameObject);
  }
}
