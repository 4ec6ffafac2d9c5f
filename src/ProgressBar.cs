/*
 * Shows progress by setting the x scale of FillBar to a value clamped to 0..1. It starts at 0.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
    public GameObject FillBar;

    public float Progress;

    void Start()
    {
        SetProgress(0f);
    }

    public void SwitchBar(bool on_off)
    {
        gameObject.SetActive(on_off);
    }

    /// <summary>
    /// For example, 1.4 becomes 1 and -0.2 becomes 0. When FillBar is null, Progress is left
    /// unchanged.
    /// </summary>
    public void SetProgress(float prog)
    {
        float newScaleX = Mathf.Clamp01(prog);
        if (FillBar == null)
            return;
        Vector3 scale = FillBar.transform.localScale;
        scale.x = newScaleX;
        FillBar.transform.localScale = scale;
        Progress = newScaleX;
    }
}
