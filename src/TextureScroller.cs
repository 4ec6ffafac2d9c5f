/*
 * Scrolls a material's main texture vertically, pulling the offset back by one once it passes 1.
 */
using UnityEngine;

public class TextureScroller : MonoBehaviour
{
    public float speed;  // speed scroll
    float position;
    public Material renderer;
    Vector2 offset;

    void Update()
    {
        position += speed * Time.deltaTime;

        if (position > 1.0f)
            position--;

        renderer.mainTextureOffset = new Vector2(0, position);

    }
}
