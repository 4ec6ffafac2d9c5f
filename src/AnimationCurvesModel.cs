/*
 * Holds drop animation settings as an asset and returns the first entry matching a curve type,
 * falling back to the Default entry.
 */
using System.Linq;
using UnityEngine;

public class AnimationCurvesModel : ScriptableObject
{
    [SerializeField]
    private AnimationData[] animationCurves;
    public AnimationData GetAnimationData(CurveType type)
    {
        var animData = animationCurves.FirstOrDefault(treasureCurve => treasureCurve.type == type);

        if (animData == null)
        {
            // Returns null if no Default entry exists either.
            animData = animationCurves.FirstOrDefault(treasureCurve => treasureCurve.type == CurveType.Default);
        }

        return animData;
    }
}
