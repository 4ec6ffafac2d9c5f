using UnityEngine;

/// <summary>
/// Keeps positions inside the map rectangle of the main camera's CameraControl.
/// </summary>
public class MainCameraModel
{
    private static MainCameraModel _instance;

    public static MainCameraModel Instance
    {
        get { return _instance ?? (_instance = new MainCameraModel()); }
    }

    public Vector3 CheckMaxCoords(Vector3 coords)
    {
        var cameraControl = Camera.main.GetComponent<CameraControl>();
        coords.x = Mathf.Clamp(coords.x, cameraControl.clampTopLeft.x, cameraControl.clampRightBottom.x);
        coords.y = Mathf.Clamp(coords.y, cameraControl.clampRightBottom.y, cameraControl.clampTopLeft.y);
        return coords;
    }
}
