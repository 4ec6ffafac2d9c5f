/// <summary>
/// Shared constants; the side arrow showing mode TOP_RIGHT has the value -1.
/// </summary>
public static class Constants
{
    public static class SideArrowShowingMode
    {
        public const int TOP_RIGHT = -1;
    }
}
