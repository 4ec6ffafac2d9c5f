// Stand-in for UnityEngine's Sprite: a rectangle of a texture; a placeholder sprite is 100x100 pixels at 100 per unit.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite() : this(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f), 100f) { }

        Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            this.texture = texture; this.rect = rect; this.pixelsPerUnit = pixelsPerUnit;
            this.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) => new Sprite(texture, rect, pivot, pixelsPerUnit);

        public Texture2D texture { get; }
        public Rect rect { get; }
        /// <summary>
        /// Always the same as rect in this stub, while Unity gives a sprite packed into an atlas
        /// its rectangle within the atlas texture.
        /// </summary>
        public Rect textureRect => rect;
        public Vector2 pivot { get; }
        public float pixelsPerUnit { get; }
        public Bounds bounds => new Bounds(new Vector3(rect.width / 2f - pivot.x, rect.height / 2f - pivot.y) / pixelsPerUnit, new Vector3(rect.width, rect.height, 0.2f) / pixelsPerUnit);
    }
}
