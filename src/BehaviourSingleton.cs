/*
 * The first read of instance finds a T in the scene and caches it; if that object is destroyed,
 * the next read searches again.
 */
using UnityEngine;
public class BehaviourSingleton<T> : BaseBehaviour where T : BehaviourSingleton<T>
{
	#region Singleton
	static T m_Instance;
	public static T instance
	{
		get
		{
			if(m_Instance == null)
			{
				m_Instance = GameObject.FindObjectOfType<T>();
			}

			return m_Instance;
		}
	}
#endregion
}
