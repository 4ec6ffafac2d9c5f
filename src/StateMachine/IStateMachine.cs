/*
 * Empty generic marker for state machines over an IConvertible state type.
 */
using System;

namespace StateMachine
{
    public interface IStateMachine<T> where T : IConvertible
    {
    }
}
