/*
 * Applies the chosen sorting layer and order to a renderer on Start and whenever SetLayer is
 * called, and also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetSortingLayer : MonoBehaviour 
{
	public Renderer MyRenderer;
	public string MySortingLayer;
	public int MySortingOrderInLayer = 0;

	void Start () 
	{
		if (MyRenderer == null)
		{
			MyRenderer = this.GetComponent<Renderer>();
		}

		SetLayer();
	}

	public void SetLayer()
	{
		// Repeats the lookup so SetLayer also works if it is called before Start.
		if (MyRenderer == null)
		{
			MyRenderer = this.GetComponent<Renderer>();
		}

		MyRenderer.sortingLayerName = MySortingLayer;
		MyRenderer.sortingOrder = MySortingOrderInLayer;
	}
}
