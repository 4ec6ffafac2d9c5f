/// <summary>
/// Window ids; StrollerNo has the same value as Sid.GuestAction.
/// </summary>
public static class WindowsID
{
    public const int StrollerNo = Sid.GuestAction;
}
