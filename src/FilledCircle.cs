/*
 * Shows a radial fill above a sprite that grows from empty to full and then hides. StartFilled
 * attaches it to the target and resets the fill, FixedUpdate advances it, and FinishFilled ends it
 * early whenever RaycastThrow raises OnEnterBlock.
 */
using UnityEngine;
using UnityEngine.UI;

public class FilledCircle : MonoBehaviour {
    private static FilledCircle _instance;
    public Image circleSprite;

    public static FilledCircle instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<FilledCircle>();
            }
            return _instance;
        }
    }

    float filledCoef;
    bool isFilled;

    public readonly Vector3 OffsetAngle = new Vector3(70, 0, 0);



    void OnEnable() {
        RaycastThrow.OnEnterBlock += FinishFilled;
    }

    void OnDisable() {
        RaycastThrow.OnEnterBlock -= FinishFilled;
    }

    /// <summary>
    /// Centres the circle at the sprite's bounds-centre height, tilts it 70 degrees on X and
    /// restarts from empty.
    /// </summary>
    public void StartFilled(GameObject go) {
        Sprite sprite = go.GetComponent<SpriteRenderer>().sprite;

        Bounds bb = sprite.bounds;
        float ysize = 0;

        ysize = bb.center.y;

        this.transform.parent = go.transform;
        this.transform.localPosition = new Vector3(0, ysize, 0);

        transform.eulerAngles = OffsetAngle;

        filledCoef = 0;
        isFilled = true;

        circleSprite.fillAmount = filledCoef;
    }

    /// <summary>
    /// Detaches the circle and parks it at (1000, 1000, 1000).
    /// </summary>
    public void FinishFilled() {
        this.transform.parent = null;
        this.transform.position = Vector3.one * 1000;
        isFilled = false;
    }

    void FixedUpdate() {
        if (!isFilled) return;

        circleSprite.fillAmount = filledCoef;

        // The fill grows by 2.25 per second; with a 0.02 s step, each tick adds 0.045, so the
        // circle fills in about half a second before hiding.
        if(filledCoef + Time.fixedDeltaTime * 2.25f > 1.08f) {
            filledCoef = 1;
            FinishFilled();
        } else {
            filledCoef += Time.fixedDeltaTime*2.25f;
        }
    }
}
