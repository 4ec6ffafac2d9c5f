/*
 * Shows frame time, frame rate and screen width in an NGUI label. Frames are counted every Update,
 * and about every 0.1 seconds of real time the label is rewritten and the count restarts.
 */
using UnityEngine;

public class ShowFPS : MonoBehaviour
{
    private float updateInterval = 0.1f;

    public UILabel label;

    private float lastInterval;

    private int frames;

    // Used to determine how often to update the FPS display (for readability and performance)

    // Use this for initialization
    private void Start()
    {
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
        NGUITools.SetActive(label.gameObject, true);
    }

    // Update is called once per frame
    private void Update()
    {
        ++frames;
        float timeNow = Time.realtimeSinceStartup;
        if (timeNow > lastInterval + updateInterval)
        {
            // Averages over the whole interval: 6 frames in 0.1 s give 60 FPS and 1000/60 = 16.7
            // ms. The Max guard keeps the division finite if fps is zero.
            var fps = (float) frames/(timeNow - lastInterval);
            var ms = 1000f/Mathf.Max(fps, 0.00001f);
            label.text = ms.ToString("f1") + "ms " + fps.ToString("f2") + "FPS " + Screen.width;
            frames = 0;
            lastInterval = timeNow;
        }
    }
}
