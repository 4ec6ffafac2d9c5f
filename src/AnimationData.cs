/*
 * Serializable settings for one dropped-item animation, looked up by its curve type.
 */
using UnityEngine;

[System.Serializable]
public class AnimationData
{
    public AnimationCurve curve;
    public CurveType type;
    public TreasureDropSide dropSide;
    public Vector2 targerXRange;
    public float lifetime;
    public float force;
    public float delay;
    public bool haveBorders;
}
