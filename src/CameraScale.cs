using System;
using UnityEngine;

/// <summary>
/// Zooms the main camera with two fingers by moving it along z between zMin and zMax (distances
/// from the map plane) and tells listeners the new scale.
/// </summary>
public class CameraScale : MonoSingleton<CameraScale>
{
    public enum GetCameraZ
    {
        GetZMax,
        GetZMin,
        GetZCurrent
    }

    public static event Action<float> OnCamera = scale => { };

    public CameraControl cameraControl
    {
        get { return GetComponent<CameraControl>(); }
    }

    public float zMin = 4f;
    public float zMax = 10f;
    /// <summary>
    /// Distance at which the scale is 1.
    /// </summary>
    public float zDefault = 6f;
    public float zoomSpeed = 0.02f;

    private float lastTouchDistance;

    private void Update()
    {
        if (Input.touchCount != 2 || cameraControl.isReplace)
        {
            lastTouchDistance = 0f;
            return;
        }

        var touchDistance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
        if (lastTouchDistance > 0f)
        {
            SetDistance(GetZ(GetCameraZ.GetZCurrent) - (touchDistance - lastTouchDistance) * zoomSpeed);
        }
        lastTouchDistance = touchDistance;
    }

    public float GetZ(GetCameraZ type)
    {
        switch (type)
        {
            case GetCameraZ.GetZMax:
                return zMax;
            case GetCameraZ.GetZMin:
                return zMin;
            default:
                return -transform.position.z;
        }
    }

    private void SetDistance(float distance)
    {
        var position = transform.position;
        position.z = -Mathf.Clamp(distance, zMin, zMax);
        transform.position = position;
        cameraControl.FindCameraSize();
        cameraControl.MoveWithLimits(position.x, position.y);
        CloudScale();
    }

    public void CloudScale()
    {
        OnCamera(GetZ(GetCameraZ.GetZCurrent) / zDefault);
    }
}
