// Stand-in for BehaviourMachine and fi.fiStateMachine: a state machine whose states are behaviours; the enabled state is
// the active one, and an event sent by it follows the matching transition to the destination state.
using System.Linq;
using fi.fiStateMachine;
using UnityEngine;

namespace fi.fiStateMachine
{
    // Lives here so that Directive's `using fi.fiStateMachine;` resolves; fiStateBehaviour sits in BehaviourMachine for Quest.
    public class fiTransition
    {
        public int eventId;
        public BehaviourMachine.StateBehaviour destination;
    }
}

namespace BehaviourMachine
{
    public enum StateColor { Aqua, Yellow }

    public static class GlobalBlackboard
    {
        public const int FINISHED = 0;
    }

    public class FsmEvent
    {
        public string name;
        public int id;
    }

    /// <summary>The events of the machines on its GameObject and below.</summary>
    public class Blackboard : MonoBehaviour
    {
        public FsmEvent[] fsmEvents = new FsmEvent[0];
    }

    /// <summary>Holds the states on its GameObject and below (up to a nested machine); on Awake it leaves only startState enabled.</summary>
    public class StateMachine : MonoBehaviour
    {
        public StateBehaviour startState;
        public string stateName => name;

        void Awake()
        {
            foreach (var s in GetComponentsInChildren<StateBehaviour>(true))
                if (s.fsm == this) s.enabled = s == startState;
        }
    }

    public class StateBehaviour : MonoBehaviour
    {
        public string stateName;
        public StateColor color;
        public fiTransition[] transitions = new fiTransition[0];

        public StateMachine fsm => Nearest<StateMachine>();
        public Blackboard blackboard => Nearest<Blackboard>();

        T Nearest<T>() where T : Component
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.GetComponent<T>();
                if (c != null) return c;
            }
            return null;
        }

        public fiTransition AddTransition(int eventId, StateBehaviour destination = null)
        {
            var t = new fiTransition { eventId = eventId, destination = destination };
            transitions = transitions.Append(t).ToArray();
            return t;
        }
        public void RemoveTransition(fiTransition transition) => transitions = transitions.Where(t => t != transition).ToArray();
        public void RemoveTransitionAt(int index) => transitions = transitions.Where((t, i) => i != index).ToArray();

        /// <summary>While this state is active, leaves it for the destination of the first transition on the event.</summary>
        public void SendEvent(int eventId)
        {
            var t = transitions.FirstOrDefault(x => x.eventId == eventId);
            if (!enabled || t == null) return;
            enabled = false;
            if (t.destination != null) t.destination.enabled = true;
        }

        public virtual void OnValidate()
        {
            if (string.IsNullOrEmpty(stateName)) stateName = GetType().Name;
        }
    }

    public class fiStateBehaviour : StateBehaviour
    {
        public string fullStateName => fsm != null ? fsm.stateName + "." + stateName : stateName;
    }
}
