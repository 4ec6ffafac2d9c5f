// Stand-in for UnityEngine's Texture and Texture2D: a size and pixels per mip level (no image data is loaded).
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[][] mips = new Color[1][];

        internal Texture2D() : this(100, 100) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public int mipmapCount => mips.Length;

        public Color[] GetPixels(int miplevel = 0)
        {
            var m = mips[miplevel] ??= new Color[System.Math.Max(1, width >> miplevel) * System.Math.Max(1, height >> miplevel)];
            return (Color[])m.Clone();
        }

        public void SetPixels(Color[] colors, int miplevel = 0) => mips[miplevel] = (Color[])colors.Clone();
        public void Apply(bool updateMipmaps = true) { }
    }
}
