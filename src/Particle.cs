/// <summary>
/// Three basic particle effect kinds; Bubbles is the zero default.
/// </summary>
public enum Particle
{
    Bubbles,
    Explosion,
    Sparks
}
