/*
 * An FX area that switches its effect on at a random point within Radius of its own position. It
 * keeps z at zero and listens for the finish through the base class.
 */
using UnityEngine;

public class CircleFXArea : FXArea
{
    public float Radius;

    public override void CreateFX()
    {
        base.CreateFX();
        FXObject.SwitchOn();
        Vector3 pos = UnityEngine.Random.insideUnitCircle;
        float rndRedius = UnityEngine.Random.Range(0f, Radius);
        // Both the direction and the distance are random. For example, (0.5, 0) scaled by 2 gives
        // an offset of (1, 0, 0).
        pos = pos * rndRedius;
        pos.z = 0;
        Vector3 resultPos = transform.position + pos;
        FXObject.transform.position = resultPos;
    }
}
