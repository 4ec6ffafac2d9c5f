/// <summary>
/// Bit-style states: HasSymbolAndMatch is 3, which is HasSymbol (1) combined with HasMatch (2).
/// </summary>
enum MatchState
{
    HasSymbol = 1,
    HasMatch = 2,
    HasSymbolAndMatch = 3
}
