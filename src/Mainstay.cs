/// <summary>
/// Stock resources whose values equal their Sid counterparts, so casts between the two types match.
/// </summary>
public enum Mainstay
{
    Gold = Sid.Coin,
    Crystal = Sid.Gem,
    Energy = Sid.Energy,
    Cookie = Sid.WorkerEnergy,
}
