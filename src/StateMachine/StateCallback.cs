/*
 * Callback taking no arguments and returning nothing, in the StateMachine namespace.
 */
namespace StateMachine
{
    public delegate void StateCallback();
}
