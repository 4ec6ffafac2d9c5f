/*
 * Facebook connection stages, from Disabled and Init through FBComplete.
 */
namespace StateMachine
{
    public enum FacebookState
    {
        Disabled,
        Init,
        FBMeComplete,
        FBFriendsComplete,
        FBComplete,
    }
}
