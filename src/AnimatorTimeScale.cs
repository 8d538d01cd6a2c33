/*
 * Scales a whole character's animation speed from one serialized value. The Animator receives it
 * as the "speed" parameter, and every child SkeletonAnimation scales its original timeScale by it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimatorTimeScale : MonoBehaviour
{
	private Animator m_Animator;
	[SerializeField]
	private float m_Speed = 1f;
	private float m_CurrentSpeed = 1f;
	private Dictionary<SkeletonAnimation, float> m_SkeletonAnimationsSpeeds = new Dictionary<SkeletonAnimation, float>();
	
	void Start()
	{
        m_Animator = GetComponent<Animator>();
        // Records each skeleton's starting timeScale, including skeletons on inactive children, so
        // later speeds multiply that base instead of compounding.
        GetComponentsInChildren<SkeletonAnimation>(true).Modify(a => m_SkeletonAnimationsSpeeds.Add(a, a.timeScale));
	}
	
	void Update()
	{
		// This branch runs only when m_Speed changes. m_CurrentSpeed starts at 1, so an unchanged
		// speed of 1 applies nothing. Example: base timeScale 1.5 with speed 2 gives 3.
		if (!Mathf.Approximately(m_Speed, m_CurrentSpeed))
		{
			m_CurrentSpeed = m_Speed;
			
			m_Animator.SetFloat("speed", m_CurrentSpeed);
			
            m_SkeletonAnimationsSpeeds.Modify(kv => kv.Key.timeScale = kv.Value * m_CurrentSpeed);
		}
	}
}
