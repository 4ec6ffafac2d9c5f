/// <summary>
/// Which parts of the on-screen interface show, from Full down to None, plus a traveling layout.
/// </summary>
public enum InterfaceState
{
    Full,
    AllTop,
    TopLeftOnly,
    TopLeftAndRight,
    None,
    TravelingWindow,
};
