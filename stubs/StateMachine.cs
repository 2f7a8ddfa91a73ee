// Stand-in for the ByTheTale.StateMachine library (MachineBehaviour and State), written from how the game's scripts use it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ByTheTale.StateMachine
{
    public abstract class MachineBehaviour : MonoBehaviour
    {
        private readonly Dictionary<Type, State> states = new Dictionary<Type, State>();
        private Type initialState;

        public State currentState { get; private set; }

        public abstract void AddStates();

        public void AddState<T>() where T : State, new()
        {
            if (states.ContainsKey(typeof(T))) return;
            states[typeof(T)] = new T { machine = this };
        }

        public void SetInitialState<T>() where T : State, new()
        {
            initialState = typeof(T);
        }

        public void ChangeState<T>() where T : State, new()
        {
            AddState<T>(); // no-op when already added; creates it if called before AddStates
            if (currentState != null) currentState.Exit();
            currentState = states[typeof(T)];
            currentState.Enter();
        }

        public virtual void Start()
        {
            AddStates();
            // A state changed to before Start (already current) is kept.
            if (currentState == null && initialState != null && states.TryGetValue(initialState, out State s))
            {
                currentState = s;
                currentState.Enter();
            }
        }

        public virtual void Update()
        {
            if (currentState != null) currentState.Execute();
        }

        public virtual void FixedUpdate() { }
    }

    public class State
    {
        public MachineBehaviour machine;

        public virtual void Enter() { }
        public virtual void Execute() { }
        public virtual void Exit() { }
        public virtual bool OnClick(string name) { return false; }
    }
}
