// Stand-in for UnityEngine's TextMesh and Font: 3D text keeping what the game sets.
namespace UnityEngine
{
    [RequireComponent(typeof(Renderer))]
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public float characterSize { get; set; } = 1f;
        public int fontSize { get; set; }
        public Font font { get; set; }
        public TextAnchor anchor { get; set; }
    }

    public class Font : Object
    {
        public Material material { get; set; }
    }
}
