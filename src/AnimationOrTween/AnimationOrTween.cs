/*
 * Tween direction plus enable and disable conditions. Direction and DisableCondition share the
 * values -1, 0 and 1, so Reverse equals DisableAfterReverse numerically and Forward equals
 * DisableAfterForward.
 */
namespace AnimationOrTween
{
    public enum Direction
    {
        Reverse = -1,
        Toggle = 0,
        Forward = 1
    }

    public enum DisableCondition
    {
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1
    }

    public enum EnableCondition
    {
        DoNothing,
        EnableThenPlay,
        IgnoreDisabledState
    }
}
