// Replacement for QFramework's FSM (FSM<T>, IState, CustomState), written from the project's calls.
using System;
using System.Collections.Generic;

namespace QFramework
{
    public interface IState
    {
        bool Condition();
        void Enter();
        void Update();
        void FixedUpdate();
        void OnGUI();
        void Exit();
    }

    /// <summary>A state made of callbacks; a missing condition counts as true.</summary>
    public class CustomState : IState
    {
        private Func<bool> _onCondition;
        private Action _onEnter;
        private Action _onUpdate;
        private Action _onFixedUpdate;
        private Action _onGUI;
        private Action _onExit;

        public CustomState OnCondition(Func<bool> onCondition)
        {
            _onCondition = onCondition;
            return this;
        }

        public CustomState OnEnter(Action onEnter)
        {
            _onEnter = onEnter;
            return this;
        }

        public CustomState OnUpdate(Action onUpdate)
        {
            _onUpdate = onUpdate;
            return this;
        }

        public CustomState OnFixedUpdate(Action onFixedUpdate)
        {
            _onFixedUpdate = onFixedUpdate;
            return this;
        }

        public CustomState OnGUI(Action onGUI)
        {
            _onGUI = onGUI;
            return this;
        }

        public CustomState OnExit(Action onExit)
        {
            _onExit = onExit;
            return this;
        }

        public bool Condition() => _onCondition == null || _onCondition();
        public void Enter() => _onEnter?.Invoke();
        public void Update() => _onUpdate?.Invoke();
        public void FixedUpdate() => _onFixedUpdate?.Invoke();
        public void OnGUI() => _onGUI?.Invoke();
        public void Exit() => _onExit?.Invoke();
    }

    public class FSM<T>
    {
        private readonly Dictionary<T, IState> _states = new Dictionary<T, IState>();
        private Action<T, T> _onStateChanged;

        public Dictionary<T, IState> States => _states;
        public int StateCount => _states.Count;
        public IState CurrentState { get; private set; }
        public T CurrentStateId { get; private set; }

        public void AddState(T id, IState state)
        {
            _states[id] = state;
        }

        public IState GetState(T id)
        {
            return _states.TryGetValue(id, out var state) ? state : null;
        }

        public void OnStateChanged(Action<T, T> onStateChanged)
        {
            _onStateChanged += onStateChanged;
        }

        /// <summary>Enters the state if its condition holds (leaving the current one); nothing if it is the current state.</summary>
        public void ChangeState(T id)
        {
            // Unlike QFramework's FSM, whose ChangeState does nothing while no state is current,
            // this one also starts an idle fsm, after checking the target's condition.
            if (CurrentState != null && EqualityComparer<T>.Default.Equals(id, CurrentStateId)) return;
            if (!_states.TryGetValue(id, out var state) || !state.Condition()) return;
            CurrentState?.Exit();
            var previousId = CurrentStateId;
            CurrentState = state;
            CurrentStateId = id;
            state.Enter();
            _onStateChanged?.Invoke(previousId, id);
        }

        /// <summary>Starts the fsm in that state or changes to it; either way only when its condition holds.</summary>
        public void ChangeOrStartState(T id)
        {
            ChangeState(id);
        }

        /// <summary>Enters the state without checking its condition (no change event).</summary>
        public void StartState(T id)
        {
            if (!_states.TryGetValue(id, out var state)) return;
            CurrentState = state;
            CurrentStateId = id;
            state.Enter();
        }

        public void Update() => CurrentState?.Update();
        public void FixedUpdate() => CurrentState?.FixedUpdate();
        public void OnGUI() => CurrentState?.OnGUI();

        /// <summary>Leaves the current state and forgets all states.</summary>
        public void Clear()
        {
            var current = CurrentState;
            CurrentState = null;
            CurrentStateId = default;
            current?.Exit();
            _states.Clear();
        }
    }
}
