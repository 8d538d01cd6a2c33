/*
 * Swaps the button's highlighted color to Color while the pointer is over it and restores the
 * value captured in Awake on exit. Button.colors is a struct, so each change copies it, edits the
 * copy and assigns it back.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonColor : MonoBehaviour
{
	#region Variables

	public Color Color;

	private Button Button;
	private Color DefaultColor;

	#endregion

	#region MonoBehaviour

	private void Awake()
	{
		Button = GetComponent<Button>();
		DefaultColor = Button.colors.highlightedColor;
	}

	#endregion

	#region Methodss

	public void OnMouseEnter()
	{
		var ColorBlock = Button.colors;
		ColorBlock.highlightedColor = Color;
		Button.colors = ColorBlock;
	}

	public void OnMouseExit()
	{
		var ColorBlock = Button.colors;
		ColorBlock.highlightedColor = DefaultColor;
		Button.colors = ColorBlock;
	}
	#endregion
}
