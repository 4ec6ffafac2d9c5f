// Stand-in for NGUI's widgets and panels (UIRect, UIWidget, sprites, UILabel, UIPanel, UIRoot): they keep what the game sets; corners come from size and pivot.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public void Set(float relative, float absolute)
        {
            this.relative = relative;
            this.absolute = Mathf.RoundToInt(absolute);
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint();
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint();

    public abstract float alpha { get; set; }
    public abstract Vector3[] localCorners { get; }

    public Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            Vector3 s = transform.lossyScale;
            for (int i = 0; i < c.Length; i++)
                c[i] = transform.position + transform.rotation * new Vector3(c[i].x * s.x, c[i].y * s.y, c[i].z * s.z);
            return c;
        }
    }

    /// <summary>
    /// This stub only stores the four anchors, and nothing moves until UpdateAnchors or
    /// ResetAnchors runs, unlike NGUI's SetAnchor, which also resets and updates the anchors at
    /// once.
    /// </summary>
    public void SetAnchor(GameObject go, float left, int leftAbs, float bottom, int bottomAbs, float right, int rightAbs, float top, int topAbs)
    {
        Transform t = go != null ? go.transform : null;
        leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
        leftAnchor.Set(left, leftAbs);
        bottomAnchor.Set(bottom, bottomAbs);
        rightAnchor.Set(right, rightAbs);
        topAnchor.Set(top, topAbs);
    }

    public void ResetAnchors() { UpdateAnchors(); }

    // Edges are placed in the target's space (the target is taken to share this rect's parent).
    public void UpdateAnchors()
    {
        UIWidget w = this as UIWidget;
        if (w == null) return;
        Vector3 p = transform.localPosition;
        if (leftAnchor.target != null && rightAnchor.target != null)
        {
            float l = Edge(leftAnchor, true), r = Edge(rightAnchor, true);
            w.width = Mathf.RoundToInt(r - l);
            p.x = l + (r - l) * w.PivotOffset.x;
        }
        if (bottomAnchor.target != null && topAnchor.target != null)
        {
            float b = Edge(bottomAnchor, false), t = Edge(topAnchor, false);
            w.height = Mathf.RoundToInt(t - b);
            p.y = b + (t - b) * w.PivotOffset.y;
        }
        transform.localPosition = p;
    }

    static float Edge(AnchorPoint a, bool horizontal)
    {
        UIRect r = a.target.GetComponent<UIRect>();
        Vector3 pos = a.target.localPosition;
        if (r == null) return (horizontal ? pos.x : pos.y) + a.absolute;
        Vector3[] c = r.localCorners;
        float min = horizontal ? c[0].x : c[0].y, max = horizontal ? c[2].x : c[2].y;
        return (horizontal ? pos.x : pos.y) + Mathf.Lerp(min, max, a.relative) + a.absolute;
    }
}

public class UIWidget : UIRect
{
    public enum Pivot { Left, Center, Right }
    public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

    Color mColor = Color.white;
    public int width = 100;
    public int height = 100;
    public int depth;
    public Pivot pivot = Pivot.Center;
    public AspectRatioSource keepAspectRatio;
    public UIDrawCall.OnRenderCallback onRender;
    public Material material;
    public Shader shader;

    public Color color { get { return mColor; } set { mColor = value; } }
    public override float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; mColor = c; } }
    public Vector2 localSize { get { return new Vector2(width, height); } }
    public bool isVisible { get { return enabled && gameObject.activeInHierarchy && alpha > 0.001f; } }

    /// <summary>
    /// This stub has only three horizontal pivots, and its vertical offset is always 0.5, whereas
    /// NGUI's nine pivots also set the vertical offset to 0, 0.5 or 1.
    /// </summary>
    internal Vector2 PivotOffset
    {
        get { return new Vector2((int)pivot * 0.5f, 0.5f); }
    }

    public override Vector3[] localCorners
    {
        get
        {
            Vector2 o = PivotOffset;
            float x0 = -o.x * width, y0 = -o.y * height, x1 = x0 + width, y1 = y0 + height;
            return new[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
        }
    }

    public Vector3 worldCenter
    {
        get { Vector3[] c = worldCorners; return (c[0] + c[2]) * 0.5f; }
    }

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }

    /// <summary>
    /// The body is empty in this stub, so position and scale are left as they are, unlike NGUI's
    /// UIWidget, which snaps them to whole pixels.
    /// </summary>
    public virtual void MakePixelPerfect() { }

    public void ResizeCollider() { NGUITools.UpdateWidgetCollider(gameObject); }

    public Bounds CalculateBounds() { return CalculateBounds(null); }

    public Bounds CalculateBounds(Transform relativeParent)
    {
        Vector3[] c = worldCorners;
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
        foreach (Vector3 wc in c)
        {
            Vector3 v = relativeParent != null ? relativeParent.InverseTransformPoint(wc) : wc;
            min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
            max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }
}

public class UIBasicSprite : UIWidget
{
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    public Flip flip;
    public float fillAmount = 1f;
}

public class UIAtlas : MonoBehaviour { }

public class UISprite : UIBasicSprite
{
    public UIAtlas atlas;
    public string spriteName;
}

public class UI2DSprite : UIBasicSprite
{
    public Sprite sprite2D;

    public override void MakePixelPerfect()
    {
        if (sprite2D == null || sprite2D.rect.width <= 0f) return;
        SetDimensions(Mathf.RoundToInt(sprite2D.rect.width), Mathf.RoundToInt(sprite2D.rect.height));
    }
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
}

public class UIFont : MonoBehaviour { }

public static class NGUIText
{
    public enum Alignment { Automatic, Left, Center, Right }
}

public class UILabel : UIWidget
{
    public enum Effect { None, Outline8 }
    public enum Overflow { ShrinkContent, ResizeFreely }

    string mText = "";
    public UIFont bitmapFont;
    public int fontSize = 16;
    public int spacingX;
    public int spacingY;
    public int maxLineCount;
    public Effect effectStyle;
    public Color effectColor = Color.black;
    public Vector2 effectDistance = Vector2.one;
    public NGUIText.Alignment alignment;
    public Overflow overflowMethod;

    public string text
    {
        get { return mText; }
        set
        {
            mText = value ?? "";
            if (overflowMethod == Overflow.ResizeFreely)
            {
                Vector2 s = printedSize;
                SetDimensions(Mathf.RoundToInt(s.x), Mathf.RoundToInt(s.y));
            }
        }
    }

    // Every glyph is taken as half the font size wide.
    public Vector2 printedSize
    {
        get
        {
            string[] lines = mText.Split('\n');
            if (maxLineCount > 0 && lines.Length > maxLineCount) Array.Resize(ref lines, maxLineCount);
            int longest = 0;
            foreach (string l in lines) longest = Math.Max(longest, l.Length);
            return new Vector2(longest * (fontSize * 0.5f + spacingX), lines.Length * (fontSize + spacingY));
        }
    }
}

public static class UIDrawCall
{
    public enum Clipping { None, SoftClip }
    public delegate void OnRenderCallback(Material mat);
}

public class UIPanel : UIRect
{
    float mAlpha = 1f;
    public int depth;
    public int sortingOrder;
    public string sortingLayerName;
    public UIDrawCall.Clipping clipping;
    public Vector2 clipOffset;
    public Vector4 baseClipRegion;
    public Vector2 clipSoftness = new Vector2(4f, 4f);

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    /// <summary>
    /// Width is always the clip region's width here, even when clipping is None, whereas NGUI then
    /// reports the size of the view.
    /// </summary>
    public float width { get { return baseClipRegion.z; } }

    public override Vector3[] localCorners
    {
        get
        {
            float cx = baseClipRegion.x + clipOffset.x, cy = baseClipRegion.y + clipOffset.y;
            float x0 = cx - baseClipRegion.z * 0.5f, y0 = cy - baseClipRegion.w * 0.5f, x1 = x0 + baseClipRegion.z, y1 = y0 + baseClipRegion.w;
            return new[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
        }
    }

    public void SetRect(float x, float y, float width, float height)
    {
        baseClipRegion = new Vector4(x, y, width, height);
    }
}

public class UIRoot : MonoBehaviour
{
    /// <summary>
    /// This is a plain field that starts at 1 in this stub, while NGUI works the value out from the
    /// screen height and the root's scaling settings.
    /// </summary>
    public float pixelSizeAdjustment = 1f;
}
