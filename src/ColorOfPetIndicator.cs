/// <summary>
/// Pet indicator colours, numbered 0 for Red through 3 for Green.
/// </summary>
public enum ColorOfPetIndicator
{
    Red,
    Orange,
    Yellow,
    Green
}
