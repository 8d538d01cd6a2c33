using UnityEngine;

public class FloorChangeArea : MonoBehaviour 
{
	void OnTriggerEnter(Collider _collider)
	{
		if( _collider.CompareTag("Player") && !BehaviourSingleton<Player>.instance.m_IsMovingOnFloor )
		{
			FloorSelector.instance.Show();
		}
	}

}
