/*
 * Base state machine that runs the callback registered for a state whenever CurState is assigned,
 * unless CheckDefault returns true. Init creates the callback map and must run before callbacks
 * are registered or the state changes; Reset discards the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomLogger;
using StateMachine;

public abstract class AStateMachine<T> : IStateMachine<T> where T : IConvertible
{
    #region Variables

    protected T _state;
    protected Dictionary<T, StateMachine.StateCallback> _callbacks;

    public T CurState {
        get { return _state; }
        set
        {
            _state = value;
            EventHandler();
        }
    }
    #endregion

    #region Initialization

    protected virtual void Init()
    {
        _callbacks = new Dictionary<T, StateMachine.StateCallback>();
    }

    /// <summary>
    /// Registering a state again replaces its earlier callback.
    /// </summary>
    public void InitCallbackForState(T state, StateMachine.StateCallback callback)
    {
        if (_callbacks.ContainsKey(state))
            _callbacks.Remove(state);
        _callbacks.Add(state, callback);
    }

    private void SetNewLocalState(T value)
    {
        CurState = value;
    }

    public virtual void SetState(T state)
    {
    }

    public virtual void Reset()
    {
        _callbacks = null;
    }

    #endregion

    #region Event Handlers

    private void OnAction(T state)
    {
        StateMachine.StateCallback action;
        if (!_callbacks.TryGetValue(state, out action)) return;
        if (action == null) return;
        action();
    }

    protected virtual bool CheckDefault()
    {
        return false;
    }

    /// <summary>
    /// Only the callback whose key equals the new state runs; a state without a callback, or with a
    /// null one, does nothing.
    /// </summary>
    private void EventHandler()
    {
        if (CheckDefault()) return;
        foreach (var state in _callbacks.Keys.Where(state => CurState.Equals(state)))
            OnAction(state);
    }


    #endregion
}
