// Stand-in for RedBlueGames LiteFSM State<T>/StateMachine<T>: states with enter and optional exit actions; the machine enters its initial state when built.
// (State<T> does not implement src's IState<T>: a stand-in cannot see the game's assembly.)
using System;
using System.Collections.Generic;

namespace RedBlueGames.LiteFSM
{
    public class State<T> where T : struct, IConvertible, IComparable, IFormattable
    {
        private readonly Action _enter;
        private readonly Action _exit;

        public State(T id, Action enter, Action exit = null)
        {
            ID = id;
            _enter = enter;
            _exit = exit;
        }

        public T ID { get; }

        internal void Enter() => _enter?.Invoke();

        internal void Exit() => _exit?.Invoke();
    }

    public class StateMachine<T> where T : struct, IConvertible, IComparable, IFormattable
    {
        private readonly Dictionary<T, State<T>> _states = new Dictionary<T, State<T>>();

        public StateMachine(State<T>[] states, T initialState)
        {
            foreach (var state in states) _states.Add(state.ID, state);
            CurrentState = _states[initialState];
            CurrentState.Enter();
        }

        public State<T> CurrentState { get; private set; }

        // exit of the current state, then enter of the new one
        public void ChangeState(T desiredStateID)
        {
            var next = _states[desiredStateID];
            CurrentState.Exit();
            CurrentState = next;
            next.Enter();
        }
    }
}
