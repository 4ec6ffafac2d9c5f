// Stand-in for UnityEngine's SpriteRenderer: keeps its sprite, color and flips; bounds from the sprite.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        // A new renderer draws with the engine's built-in sprite material (one instance all share), as in Unity.
        static readonly Material spritesDefault = new Material((Shader)null) { name = "Sprites-Default" };
        public SpriteRenderer() { sharedMaterial = spritesDefault; }
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }

        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                var s = transform.lossyScale; var b = sprite.bounds;
                var size = Vector3.Scale(b.size, s);
                return new Bounds(transform.TransformPoint(b.center), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
            }
        }
    }
}
