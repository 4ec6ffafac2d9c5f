/*
 * Four states in the StateMachine namespace: Default, Disabled, FromShop and Translate.
 */
namespace StateMachine
{
    public enum TranslateState
    {
        Default,
        Disabled,
        FromShop,
        Translate,
    }
}
