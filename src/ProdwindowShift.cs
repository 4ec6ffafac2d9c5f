/*
 * Recentres the main camera on a clicked unit and then opens that unit's window. When the unit
 * raises ClickEvent, temp casts two rays onto the "World" layer: one from the viewport point (0.5,
 * 0.3) and one from the unit's own viewport position. It moves the camera by the difference
 * between the two hits, kept inside CameraControl's clamp rectangle, and animates the move with an
 * iTween. When the tween ends, iTween calls finish, which opens the window of the Unit on this
 * object if the window queue is empty. While the tween runs, RaycastThrow.OnMouseDownUnit is wired
 * to DestroyaCameraTween, so a mouse-down on a unit stops the camera move; the subscription is
 * removed on finish, on stop and on destroy. The other methods place a window's widget inside the
 * UI camera's viewport next to the unit.
 */
using UnityEngine;

public class ProdwindowShift : MonoBehaviour
{
    private Unit unit;
    private Window window;
    private UIWidget widget; 
    private Unit build;
    /// <summary>
    /// Both build and unit are read from the same GameObject's Unit component. The click handler is
    /// attached only here, so the camera shift can only start after Start has run.
    /// </summary>
    private void Start()
    {
        build = GetComponent<Unit>();
        if (unit == null)
        {
            unit = GetComponent<Unit>();
        }
        unit.ClickEvent += (o, e) =>
        {
            temp();
        };
    }

    /// <summary>
    /// Nothing happens if either ray misses the "World" layer, so a unit that is off the ground or
    /// off screen leaves the camera where it is.
    /// </summary>
    private void temp()
    {
        RaycastHit hit;
        var ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.3f, 0));
        var hitWalkable = Physics.Raycast(ray, out hit, float.MaxValue,
            (1 << LayerMask.NameToLayer("World")));
        if (!hitWalkable)
        {
            return;
        }
        // This is the ground point under the fixed viewport anchor (0.5, 0.3), where the unit
        // should end up on screen.
        var centerScreenPosition = hit.point;
        var unitPos = Camera.main.WorldToViewportPoint(unit.transform.position);
        unitPos.z = 0;
        ray = Camera.main.ViewportPointToRay(unitPos);
        hitWalkable = Physics.Raycast(ray, out hit, float.MaxValue,
            (1 << LayerMask.NameToLayer("World")));
        if (!hitWalkable)
        {
            return;
        }
        var unitWorldPos = hit.point;
        // The ground offset is added to the camera's local position. For example, an anchor hit at
        // (10,0,5) and a unit hit at (14,0,8) give dv = (4,0,3), so the camera moves by that
        // amount.
        var dv = unitWorldPos - centerScreenPosition;
        var destPos = Camera.main.transform.localPosition;
        destPos += dv;
        var cameraControl = Camera.main.GetComponent<CameraControl>();
        // FindCameraSize runs before the clamp so that CameraWidth and CameraHeight match the
        // current view.
        cameraControl.FindCameraSize();
        // x and y are clamped so the camera's half-extent stays inside the clampTopLeft /
        // clampRightBottom rectangle; z is kept unchanged. If a range is narrower than the view,
        // Mathf.Clamp returns the lower bound.
        destPos = new Vector3(Mathf.Clamp(destPos.x, cameraControl.clampTopLeft.x + cameraControl.CameraWidth,
                cameraControl.clampRightBottom.x - cameraControl.CameraWidth),
            Mathf.Clamp(destPos.y, cameraControl.clampRightBottom.y + cameraControl.CameraHeight,
                cameraControl.clampTopLeft.y - cameraControl.CameraHeight), destPos.z);
        // Removing the handler before adding it keeps exactly one subscription, even when the unit
        // is clicked again while a tween is still running.
        RaycastThrow.OnMouseDownUnit -= DestroyaCameraTween;
        RaycastThrow.OnMouseDownUnit += DestroyaCameraTween;
        // iTween looks up "finish" by name on this GameObject when the move completes, so renaming
        // finish stops the window from opening.
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", destPos, "time", 0.5f,
            "oncomplete", "finish", "oncompletetarget", this.gameObject));
    }

    /// <summary>
    /// Hides the window, places it over the unit, and then tweens the camera to the unit's x and y
    /// at the camera's current z. The tween only runs when CalculateDV reports a non-zero offset;
    /// otherwise an error is logged.
    /// </summary>
    void calculate(Window wnd)
    {
        NGUITools.SetActive(wnd.gameObject, false);
        adjustProdWnd(unit.transform.position);
        Vector3 dv = CalculateDV();

        Vector3 unitPos = unit.transform.position;
        unitPos.z = Camera.main.transform.position.z;

        if (dv.magnitude > 0)
        {
            iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", unitPos, "time", 0.5f,
                "oncomplete", "finish", "oncompletetarget", this.gameObject));
        }
        else
        {
            UnityEngine.Debug.LogError("calculate_magnitude>0");
        }
    }

    /// <summary>
    /// Keeps the widget inside the UI viewport and returns the main-camera world offset this needs.
    /// It also moves both the window and the main camera as side effects.
    /// </summary>
    Vector3 CalculateDV()
    {
        // NGUI worldCorners are ordered bottom-left, top-left, top-right, bottom-right, so indices
        // 1 and 3 are the top-left and bottom-right corners.
        Vector3 upperLeft = widget.worldCorners[1];
        Vector3 bottomRight = widget.worldCorners[3];

        Vector3 upLeftViewport = UICamera.mainCamera.WorldToViewportPoint(upperLeft);
        Vector3 downRightViewport = UICamera.mainCamera.WorldToViewportPoint(bottomRight);

        Vector3 nguiWorldCenter = UICamera.mainCamera.WorldToViewportPoint(widget.worldCenter);
        float distanceToCameraZ = Mathf.Abs(Camera.main.transform.position.z);
        nguiWorldCenter.z = distanceToCameraZ;
        Vector3 centerPos = Camera.main.ViewportToWorldPoint(nguiWorldCenter);

        // Each edge that sticks out of the 0..1 viewport range pulls the centre back by the
        // overshoot. For example, a top-left x of -0.1 moves the centre right by 0.1.
        if (upLeftViewport.x < 0)
        {
            nguiWorldCenter.x -= upLeftViewport.x;
        }

        if (upLeftViewport.y > 1)
        {
            nguiWorldCenter.y -= (upLeftViewport.y - 1);
        }

        if (downRightViewport.x > 1)
        {
            nguiWorldCenter.x -= (downRightViewport.x - 1);
        }

        if (downRightViewport.y < 0)
        {
            nguiWorldCenter.y -= downRightViewport.y;
        }

        // The corrected centre is mapped back through the UI camera, and the window is placed
        // there.
        Vector3 nguiWorldCenterVP = UICamera.mainCamera.ViewportToWorldPoint(nguiWorldCenter);
        window.transform.position = nguiWorldCenterVP;

        // The main camera is moved directly to the world point under the widget's original centre,
        // with its own z kept, before the corrected centre is projected.
        nguiWorldCenterVP = centerPos;
        nguiWorldCenterVP.z = Camera.main.transform.position.z;
        Camera.main.transform.position = nguiWorldCenterVP;

        // The returned dv is the world distance between the original and corrected centres, as
        // seen from the camera's new position, with z set to zero.
        Vector3 finalNGUIWorldCenter = Camera.main.ViewportToWorldPoint(nguiWorldCenter);

        Vector3 dv = centerPos - finalNGUIWorldCenter;
        dv.z = 0;
        return dv;
    }

    void applyDV(Vector3 dv)
    {
        Camera.main.transform.position += dv;
        adjustProdWnd(unit.transform.position);
    }

    /// <summary>
    /// Projects the unit through the main camera into viewport space, then back out through the UI
    /// camera, so the window sits over the unit on screen. z is forced to 0.
    /// </summary>
    void adjustProdWnd(Vector3 unitPos)
    {
        Vector3 nguiPos = Camera.main.WorldToViewportPoint(unitPos);
        Vector3 posWorld = UICamera.mainCamera.ViewportToWorldPoint(nguiPos + new Vector3(0, 0));
        posWorld.z = 0;
        window.transform.position = posWorld;
    }

    /// <summary>
    /// This is the handler for a mouse-down on any unit during the camera tween. It unsubscribes
    /// itself first and then stops every iTween on the camera.
    /// </summary>
    public void DestroyaCameraTween()
    {
        RaycastThrow.OnMouseDownUnit -= DestroyaCameraTween;
        iTween.Stop(Camera.main.gameObject);
    }

    /// <summary>
    /// The handler is removed on destroy so that the static event never calls back into a destroyed
    /// component.
    /// </summary>
    private void OnDestroy()
    {
        RaycastThrow.OnMouseDownUnit -= DestroyaCameraTween;
    }

    /// <summary>
    /// Called by iTween when the camera move completes.
    /// </summary>
    public void finish()
    {
        RaycastThrow.OnMouseDownUnit -= DestroyaCameraTween;
        // The window opens only when WindowManager has no queued windows, and this unit is
        // recorded as RaycastThrow's picked unit before it opens.
        if (WindowManager.instance.IsQueueEmpty())
        {
            RaycastThrow.Instance.pickedUnit = build.gameObject;
            build.OpenWindow();
        }
    }
}
