/*
 * Scrolls a named texture horizontally; Mathf.Repeat keeps the offset within 0 to 1 for either
 * speed sign.
 */
using UnityEngine;

public class WaterMove : MonoBehaviour
{

    public Material waterMat;
    public float speed;
    public string texName = "_MainTex";

    private float val;

    private void Update()
    {
        val += speed * Time.deltaTime;
        float mod = Mathf.Repeat(val, 1f);
        waterMat.SetTextureOffset(texName, new Vector2(mod, 0));
    }
}
