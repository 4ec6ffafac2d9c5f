using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The clip of an empty field and, per plant sid, its growth clips (small, middle, big).
/// </summary>
public class FieldTileAnimationDataModel : ScriptableObject
{
    public AnimationClip stayClip;
    public List<FieldPrefab> fieldPrefabs = new List<FieldPrefab>();

    [Serializable]
    public class FieldPrefab
    {
        public string sid;
        public AnimationClip[] animations;
    }
}
