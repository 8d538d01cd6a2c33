/*
 * Counts how many active reasons block this tap zone and keeps all child objects active only while
 * that count is zero. Each Increase must be paired with a Decrease. For example, one Increase sets
 * the count to 1 and hides the children, and the matching Decrease brings it back to 0 and shows
 * them. The gizmo colours the child "area" green when free and red when blocked.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TapDeviceController : MonoBehaviour
{
	private int m_Count = 0;

	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}

	private void Active(bool _active)
	{
		for(int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(_active);
		}
	}

	public void Increase()
	{
		// Every child is switched, including "area".
		Active((++m_Count) == 0);
	}

	public void Decrease()
	{
		Active((--m_Count) == 0);
	}

	void OnDrawGizmos()
	{
		Gizmos.color = m_Count == 0 ? Color.green : Color.red;

		// Expects a child named "area"; its local scale is used as the cube size.
		var zone = transform.Find("area");

		Gizmos.DrawWireCube(zone.position, zone.localScale);
	}
}
