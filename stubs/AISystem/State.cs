// Stand-in for the AISystem plug-in's state classes (not available): what an AIRuntimeController calls on a state.
using System;
using UnityEngine;

namespace AISystem.States
{
    [Serializable]
    public abstract class State
    {
        /// <summary>The GameObject of the AIRuntimeController that runs this state.</summary>
        public GameObject owner;

        public virtual void OnAwake() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnExit() { }
    }

    [Serializable]
    public class Simple : State
    {
    }
}
