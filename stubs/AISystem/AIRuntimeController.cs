// Stand-in for the AISystem plug-in's AIRuntimeController (not available): runs AISystem.States.State objects on its
// GameObject. The states and the transitions between them are data that whoever builds the scene adds in code.
using System;
using System.Collections.Generic;
using AISystem.States;
using UnityEngine;

public class AIRuntimeController : MonoBehaviour
{
    struct Transition
    {
        public State From;
        public Func<bool> Condition;
        public State To;
    }

    readonly List<State> states = new List<State>();
    readonly List<Transition> transitions = new List<Transition>();
    bool started;

    public State CurrentState { get; private set; }

    /// <summary>Adds a state; the first one added is entered at Start.</summary>
    public T AddState<T>(T state) where T : State
    {
        state.owner = gameObject;
        states.Add(state);
        if (started)
            state.OnAwake();
        return state;
    }

    /// <summary>Goes from <paramref name="from"/> (null: from any other state) to <paramref name="to"/> when the condition holds.</summary>
    public void AddTransition(State from, Func<bool> condition, State to)
    {
        transitions.Add(new Transition { From = from, Condition = condition, To = to });
    }

    void Start()
    {
        started = true;
        foreach (State state in states.ToArray())
            state.OnAwake();
        if (CurrentState == null && states.Count > 0)
            ChangeState(states[0]);
    }

    void Update()
    {
        foreach (Transition t in transitions)
        {
            if ((t.From == null ? t.To != CurrentState : t.From == CurrentState) && t.Condition())
            {
                ChangeState(t.To);
                break;
            }
        }
        if (CurrentState != null)
            CurrentState.OnUpdate();
    }

    void ChangeState(State next)
    {
        if (CurrentState != null)
            CurrentState.OnExit();
        CurrentState = next;
        next.OnEnter();
    }
}
