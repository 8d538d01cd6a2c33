/*
 * Each frame, sets the animator's day flag from the game clock's hour.
 */
using UnityEngine;

public class NightController : MonoBehaviour {
    
    public Animator m_Animator;    

    void Update () {

        System.DateTime time = BehaviourSingleton<TimeManager>.instance.DateTime;
        // Day runs from the dawn hour inclusive to the sundown hour exclusive.
        bool isDay = time.Hour >= BalanceSingleton<GameSettings>.instance.m_DawnHour 
            && time.Hour < BalanceSingleton<GameSettings>.instance.m_SundownHour;
        m_Animator.SetBool("day", isDay);
	}
}
