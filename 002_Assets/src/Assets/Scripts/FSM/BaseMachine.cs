using fenrenix;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Generic state machine. It keeps one cached instance per state type and ticks the current state
/// from Update or FixedUpdate, never both.
/// </summary>
public abstract class BaseMachine<TState> : StateMachine where TState : MachineState
{
    /// <summary>
    /// Keyed by exact state type. A state instance is reused every time it is entered, so its
    /// fields carry over between activations.
    /// </summary>
    protected Dictionary<Type, TState> statesPool;

    [SerializeThis]
    private TState currentState;
    public TState CurrentState
    {
        get { return currentState; }
        private set { currentState = value; }
    }

    public Sensors Sensors { get; private set; }

    [SerializeThis]
    private bool paused = false;
    public bool Paused
    {
        get { return paused; }
        set
        {
            // The pause hook fires only on a real change, not when the same value is set again.
            if (paused != value)
            {
                paused = value;
                OnPauseChanged();
            }
        }
    }

    #region Lifecycle
    protected override void Awake()
    {
        base.Awake();

        statesPool = new Dictionary<Type, TState>();

        Sensors = GetComponent<Sensors>();
        // Sensors is optional. Without it, Detected and Undetected are never called.
        if (Sensors != null)
        {
            Sensors.Detected += Detected;
            Sensors.Undetected += Undetected;
        }
    }

    protected virtual void OnDeserialized()
    {
        if (CurrentState != null)
            CurrentState.OnDeserialized();
    }

    protected virtual void OnDestroy()
    {
        if (CurrentState != null)
            CurrentState.OnDestroy();
    }

    #endregion Lifecycle

    protected virtual void Detected(Sensor sensor, GameObject other) { }
    protected virtual void Undetected(Sensor sensor, GameObject other) { }
    protected virtual void UpdateGame() { }

    private void UpdateMachine()
    {
        if (paused)
            return;

        // UpdateGame runs before the current state's Execute on every tick.
        UpdateGame();
        if (CurrentState != null)
            CurrentState.Execute();
    }

    void Update()
    {
        // Skips ticking while a level is being restored, so states never run on half-loaded data.
        if (LevelSerializer.IsDeserializing)
            return;

        // InputRecorder.fixed_update picks which loop drives the machine. Both loops check it, so
        // each tick runs exactly once.
        if (!InputRecorder.fixed_update)
            UpdateMachine();
    }

    void FixedUpdate()
    {
        if (LevelSerializer.IsDeserializing)
            return;

        if (InputRecorder.fixed_update)
            UpdateMachine();
    }

    /// <summary>
    /// Creates and returns a state of the given type, if no state of this type has been created.
    /// Caches states so we don't have to create them at the moment when there's no time for this.
    /// </summary>
    /// <typeparam name="UState">The type of state to return.</typeparam>
    /// <returns>An instance of the State type.</returns>
    public UState GetState<UState>() where UState : TState
    {
        TState state;
        if (statesPool.TryGetValue(typeof(UState), out state))
            return (UState)state;

        //Create state instance of type MachineState and store it in the dictionary
        UState newState = (UState)Activator.CreateInstance(typeof(UState), new object[] { this });
        statesPool[typeof(UState)] = newState;

        return newState;
    }

    /// <summary>
    /// Creates and returns a state of the given type, if no state of this type has been created.
    /// Caches states so we don't have to create them at the moment when there's no time for this.
    /// </summary>
    /// <typeparam name="UState">The type of state to return.</typeparam>
    /// <returns>An instance of the State type.</returns>
    public UState GetState<UState>(params object[] data) where UState : TState
    {
        // Once a state is cached, data is ignored on later calls. It is only used when the
        // instance is first created.
        TState state;
        if (statesPool.TryGetValue(typeof(UState), out state))
            return (UState)state;

        //Create state instance of type MachineState and store it in the dictionary
        UState newState = (UState)Activator.CreateInstance(typeof(UState), this, data);
        statesPool[typeof(UState)] = newState;

        return newState;
    }
    
    /// <summary>
    /// state must not be null, because Start is called on it. Re-entering the current state calls
    /// Stop and then Start on the same instance.
    /// </summary>
    public void ChangeState(TState state)
    {
        // The old state is stopped before the new one starts, so the two are never active
        // together.
        if (CurrentState != null)
            CurrentState.Stop();

        TState oldState = CurrentState;
        CurrentState = state;
        CurrentState.Start();

        // oldState is null on the first change.
        StateChanged(oldState, state);
    }

    protected virtual void StateChanged(TState oldState, TState newState) { }
    protected virtual void OnPauseChanged() { }
}
