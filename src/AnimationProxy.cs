/*
 * Mirrors the Animator's current layer-0 state onto the SkeletonAnimation on the same object. Each
 * frame it finds the skeleton animation named like that state, switches to it if needed, and sets
 * its time scale to the state's speed times its multiplier. Start must have fetched both
 * components first.
 */
using UnityEngine;

public class AnimationProxy : MonoBehaviour
{
    private Animator m_Animator;
    private SkeletonAnimation m_Skeleton;

    // Use this for initialization
    void Start()
    {
        m_Animator = GetComponent<Animator>();
        m_Skeleton = GetComponent<SkeletonAnimation>();
    }

    // Update is called once per frame
    void Update()
    {
        int layer = 0;
        // During a transition the skeleton keeps its previous animation and speed until the
        // Animator settles.
        if (m_Animator.IsInTransition(layer))
        {
            return;
        }

        var animations = m_Skeleton.skeleton.Data.Animations;
        foreach (var anim in animations)
        {

            var stateInfo = m_Animator.GetCurrentAnimatorStateInfo(layer);
            if (stateInfo.IsName(anim.name))
            {
                if (!anim.name.Equals(m_Skeleton.AnimationName))
                {
                    m_Skeleton.AnimationName = anim.name;
                }
                m_Skeleton.timeScale
                    = m_Animator.GetCurrentAnimatorStateInfo(layer).speed * m_Animator.GetCurrentAnimatorStateInfo(layer).speedMultiplier;

            }
        }
    }
}
