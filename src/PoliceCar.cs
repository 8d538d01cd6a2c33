/*
 * Drives the police car along three waypoints. RaceIn shows the car, places it at the start, and
 * sends it to the stop point. RaceOut sends it to the end point and hides it on arrival. Update
 * detects arrival, fires the stored callback once, disables the agent, and advances the animator
 * with its "next" trigger. Prisoners are collected until RaceOut clears them.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoliceCar : MonoBehaviour
{
  public Animator m_Animator;
  public Transform m_StartWayPoint;
  public Transform m_StopWayPoint;
  public Transform m_EndWayPoint;
  private UnityEngine.AI.NavMeshAgent m_NavAgent;
  private Transform m_CurrentWaypoint;
  private System.Action m_Callback;
  private bool m_Force;
  private List<Npc> m_Prisoners = new List<Npc>();

  private void Start()
  {
    this.m_NavAgent = this.GetComponent<UnityEngine.AI.NavMeshAgent>();
    // The car's visuals stay hidden until RaceIn.
    this.m_Animator.gameObject.SetActive(false);
  }

  public void AddPrisoners(Npc[] npcs)
  {
    this.m_Prisoners.AddRange(npcs);
  }

  public int prisonersCount
  {
    get
    {
      return this.m_Prisoners.Count;
    }
  }

  public void RaceIn(System.Action action, bool force = false)
  {
    this.m_Animator.gameObject.SetActive(true);
    this.transform.position = this.m_StartWayPoint.position;
    this.Race(action, this.m_StopWayPoint, force);
  }

  public void RaceOut(System.Action action)
  {
    this.Race(() =>
    {
      action();
      this.m_Animator.gameObject.SetActive(false);
    }, this.m_EndWayPoint, false);
    // The prisoner list is cleared at once, not when the car arrives at the end point.
    this.m_Prisoners.Clear();
  }

  private void Race(System.Action action, Transform wayPoint, bool force = false)
  {
    this.m_NavAgent.enabled = true;
    this.m_Callback = action;
    this.m_CurrentWaypoint = wayPoint;
    this.m_Force = force;
    // Forced races warp straight to the waypoint and skip the departure "next" trigger. They also
    // skip the arrival trigger in Update.
    if (this.m_Force)
    {
      this.m_NavAgent.Warp(wayPoint.position);
    }
    else
    {
      this.m_NavAgent.SetDestination(wayPoint.position);
      this.m_Animator.SetTrigger("next");
    }
  }

  private void Update()
  {
    // Arrival means a waypoint is pending, no path is being computed, and the remaining distance
    // is within the stopping distance.
    if (this.m_CurrentWaypoint == null || this.m_NavAgent.pathPending || this.m_NavAgent.remainingDistance > this.m_NavAgent.stoppingDistance)
      return;
    this.m_CurrentWaypoint = null;
    if (this.m_Callback == null)
      return;
    this.m_Callback();
    this.m_Callback = null;
    // The callback is cleared before the agent is disabled, so a later frame cannot fire it again.
    // The agent stays off until the next Race.
    this.m_NavAgent.enabled = false;
    if (this.m_Force)
      return;
    this.m_Animator.SetTrigger("next");
  }

  private void OnTriggerEnter(Collider other)
  {
  }
}
