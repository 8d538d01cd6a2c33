/*
 * Registers its GameObject as a dark zone with DarkZoneRenderer while enabled and unregisters it
 * when disabled or destroyed. Show runs from both Start and OnEnable, which is harmless because
 * the renderer ignores repeated additions.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DarkZoneController : MonoBehaviour
{
	private void Start()
	{
		Show();
	}
	
	private void OnEnable()
	{
		Show();
	}
	
	private void OnDisable()
	{
		Hide();
	}
	
	private void OnDestroy()
	{
		Hide();
	}

	public void Show()
	{
		DarkZoneRenderer.Add(this.gameObject);
	}
	
	public void Hide()
	{
		DarkZoneRenderer.Rem(this.gameObject);
	}
}
