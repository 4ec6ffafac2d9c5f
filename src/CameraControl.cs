/*
 * Moves the camera over a bounded map. Update recomputes the view size and limits every frame,
 * then pans toward the screen edge while needEdgeMove is set, or else follows a one-finger drag.
 * Every move goes through Limit, which clamps the camera's centre so the view never crosses
 * clampTopLeft and clampRightBottom. CenterToGameObject and FoundLantern move the camera onto an
 * object, either at once or through iTween.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Pans the main camera: by dragging, toward the screen edge while something is carried
/// (needEdgeMove), and on request; the camera's centre stays inside the map rectangle shrunk by
/// half the view.
/// </summary>
public class CameraControl : MonoBehaviour
{
    public const float CAMERA_Z_ROTATION = 0f;

    /// <summary>
    /// Viewport point of the screen centre.
    /// </summary>
    public static Vector3 centerOfScreen;

    public GameObject fade;
    public TweenAlpha fadeTween;

    /// <summary>
    /// Map corners in world units.
    /// </summary>
    public Vector2 clampTopLeft = new Vector2(-20f, 20f);
    public Vector2 clampRightBottom = new Vector2(20f, -20f);

    /// <summary>
    /// A fraction of the screen on each side: 0.1 makes the outer 10% of width and height start the
    /// edge pan.
    /// </summary>
    public float edgeMoveBorder = 0.1f;
    public float edgeMoveSpeed = 5f;
    public float centerTime = 0.5f;

    /// <summary>
    /// While set, no drag can start or continue.
    /// </summary>
    [HideInInspector] public bool isReplace;
    [HideInInspector] public bool needEdgeMove;
    [HideInInspector] public Edge edge = new Edge();

    /// <summary>
    /// The clamp range for the camera's centre, rebuilt by FindCameraSize.
    /// </summary>
    public class Edge
    {
        public float EdgeXmin;
        public float EdgeXmax;
        public float EdgeYmin;
        public float EdgeYmax;
    }

    public float CameraWidth { get; private set; }
    public float CameraHeight { get; private set; }

    private bool isDragging;
    private Vector3 lastInputPosition;

    private void Update()
    {
        // Limits are rebuilt every frame, so they follow zoom changes made elsewhere.
        FindCameraSize();

        if (InputController.GetDown)
        {
            // A press starts a drag only when no replace is running and RaycastThrow is not
            // blocked.
            isDragging = !isReplace && !RaycastThrow.blocked;
            lastInputPosition = InputController.InputPosition;
        }
        else if (InputController.GetUp)
        {
            isDragging = false;
        }

        var position = transform.position;
        // Edge panning takes priority over dragging while something is carried.
        if (needEdgeMove)
        {
            var input = InputController.InputPosition;
            var step = edgeMoveSpeed * Time.deltaTime;
            MoveWithLimits(position.x + EdgeDirection(input.x / Screen.width) * step,
                position.y + EdgeDirection(input.y / Screen.height) * step);
        }
        else if (isDragging && !isReplace && Input.touchCount < 2 && MainCameraController.instance.CatchReplace == null)
        {
            var input = InputController.InputPosition;
            // CameraHeight is half the view height, so world units per pixel is 2 × CameraHeight /
            // Screen.height. With half height 5 on a 1000 px screen that is 0.01, so a 100 px drag
            // moves the camera 1 unit the opposite way and the map follows the finger.
            var unitsPerPixel = 2f * CameraHeight / Screen.height;
            MoveWithLimits(position.x - (input.x - lastInputPosition.x) * unitsPerPixel,
                position.y - (input.y - lastInputPosition.y) * unitsPerPixel);
            // The stored position is updated so each frame moves only by that frame's delta.
            lastInputPosition = input;
        }
    }

    private float EdgeDirection(float viewport)
    {
        // With border 0.1, a pointer at 0.05 gives −1, at 0.95 gives 1, and at 0.5 gives 0.
        if (viewport < edgeMoveBorder) return -1f;
        if (viewport > 1f - edgeMoveBorder) return 1f;
        return 0f;
    }

    /// <summary>
    /// Half the view size on the map plane (z = 0) and the camera limits that follow from it.
    /// </summary>
    public void FindCameraSize()
    {
        var mainCamera = GetComponent<Camera>();
        // This is the distance to the plane z = 0 when the camera sits at negative z.
        var distance = -transform.position.z;
        var center = mainCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, distance));
        var corner = mainCamera.ViewportToWorldPoint(new Vector3(1f, 1f, distance));
        CameraWidth = Mathf.Abs(corner.x - center.x);
        CameraHeight = Mathf.Abs(corner.y - center.y);

        // Each limit is shrunk by half the view; with map x from −20 to 20 and CameraWidth 5, the
        // centre stays between −15 and 15.
        edge.EdgeXmin = clampTopLeft.x + CameraWidth;
        edge.EdgeXmax = clampRightBottom.x - CameraWidth;
        edge.EdgeYmin = clampRightBottom.y + CameraHeight;
        edge.EdgeYmax = clampTopLeft.y - CameraHeight;
    }

    private Vector3 Limit(float x, float y)
    {
        // Only x and y are clamped; z, the zoom, is left as it is.
        return new Vector3(Mathf.Clamp(x, edge.EdgeXmin, edge.EdgeXmax), Mathf.Clamp(y, edge.EdgeYmin, edge.EdgeYmax),
            transform.position.z);
    }

    public void MoveWithLimits(float x, float y)
    {
        transform.position = Limit(x, y);
    }

    public void CenterToGameObject(GameObject target, bool smooth)
    {
        FindCameraSize();
        // The sizes are refreshed first so the target is clamped against the current zoom's
        // limits.
        var position = Limit(target.transform.position.x, target.transform.position.y);
        if (smooth)
        {
            iTween.MoveTo(gameObject, iTween.Hash("position", position, "time", centerTime));
        }
        else
        {
            transform.position = position;
        }
    }

    /// <summary>
    /// Centres on a flying lantern of one of the sids.
    /// </summary>
    public void FoundLantern(List<int> sids)
    {
        // The lantern sids are strings parsed to int; the first lantern matching any of the sids
        // is used.
        var lantern = FindObjectsOfType<Lantern>().FirstOrDefault(item => sids.Contains(int.Parse(item.sid)));
        if (lantern != null)
        {
            CenterToGameObject(lantern.gameObject, true);
        }
    }
}
