/// <summary>
/// Stages of a box item; Hide is zero, the default.
/// </summary>
public enum BoxItemState
{
    Hide,
    WaitShip,
    WaitReady,
    Ready
}
