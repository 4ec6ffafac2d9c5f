/*
 * Scrolls the vertical offset of one texture on a material along a fixed quartic curve of time,
 * looping. Update advances totalTime by deltaTime times speed, wraps it back to 0 after 56, and
 * writes CalculateY into the y offset of the texture property named by TextureOffsetName, leaving
 * x unchanged.
 */
using UnityEngine;

public class BezierTestPath : MonoBehaviour
{
    public string TextureOffsetName = "_AlphaTex";
    private float p1;
    private float p2;
    private float p3;
    private float p4 = 30;
    public float speed = 2.0f;
    public float totalTime;
    public Material mat;
    public int bezierType;

	void Start () {

	}
	
	void Update () {
        var dT = Time.deltaTime;
        totalTime += dT * speed;      
	    // At speed 2 one full cycle lasts 28 seconds.
	    if (totalTime > 56.0f)
	    {
	        totalTime = 0;
	    }
        float yCoord = CalculateY(totalTime);
        // mat must be assigned, because Update reads and writes it every frame.
        Vector2 offset = mat.GetTextureOffset(TextureOffsetName);
        offset.y = yCoord;
        mat.SetTextureOffset(TextureOffsetName, offset);
	}

    float CalculateY(float time)
    {
        float result = 0f;
        // Very close to both ends of the cycle, types 0 and 1 return fixed values instead of the
        // curve.
        if (time < 0.1 && time > 0f)
        {
            switch (bezierType)
            {
                case 0:
                    return -0.15f;                    
                case 1:
                    return -0.047f;
            }
        }

        if (time > 55.5f)
        {
            switch (bezierType)
            {
                case 0:
                    return -0.15f;
                case 1:
                    return -0.047f; 
            }
        }
        // Type 1 is the same curve as type 0 raised by 0.1. Any other bezierType gives 0.
        if (bezierType == 0)
        {
            result = 0.000000248804f * time * time * time * time;
            result += -0.000028063f * time * time * time;
            result += 0.000790456f * time * time;
            result += -0.0000455032f * time;
            result += -0.147011f;
        }
        else if (bezierType == 1)
        {
            result = 0.000000248804f * time * time * time * time;
            result += -0.000028063f * time * time * time;
            result += 0.000790456f * time * time;
            result += -0.0000455032f * time;
            result += -0.147011f;
            result += 0.1f;
        }        
        return result;
    }
}
