/// <summary>
/// Destination of a trip: the player's own island or a friend's.
/// </summary>
public enum TravelType
{
    ToOwnIsland,
    ToFriendIsland,
    Rainbow
}
