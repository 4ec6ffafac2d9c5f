/// <summary>
/// Stock sids the floors window points the player to when something is missing.
/// </summary>
public enum ComplainStockLinks
{
    M_FloorKick = Sid.FloorsGuestAction,
    M_Floors_Gift = Sid.GuestAction,
}
