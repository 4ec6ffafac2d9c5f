// Stand-in for UnityEngine's RectTransform and UnityEngine.UI.Image: type only, and a fill amount.
namespace UnityEngine
{
    public class RectTransform : Transform { }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        float fill = 1f;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }
}
