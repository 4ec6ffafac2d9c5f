// Stand-in for UnityEngine's Renderer: sorting, materials (material gives an own copy) and world bounds.
namespace UnityEngine
{
    public class Renderer : Component
    {
        (Renderer owner, Material mat) instance;

        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get; set; }
        public Material material
        {
            get
            {
                // The copy keeps the source's name, while Unity appends " (Instance)" to it.
                if (!ReferenceEquals(instance.owner, this) || sharedMaterial != instance.mat)
                    sharedMaterial = (instance = (this, sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null))).mat;
                return instance.mat;
            }
            set => sharedMaterial = value;
        }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }
}
