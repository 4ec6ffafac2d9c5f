/*
 * Gives scene-wide access to the main CameraControl: it sets the camera's replace flag and plays
 * its fade tween. It also works out the screen's diagonal size in inches.
 */
using System;
using UnityEngine;

public class MainCameraController : MonoBehaviour
{
    #region Fields

    private static MainCameraController _instance;

    #endregion

    #region Properties

    public static MainCameraController instance
    {
        get
        {
            if (_instance == null) {
                _instance = FindObjectOfType<MainCameraController>();
            }
            return _instance;
        }
    }

    #endregion

    #region Serialized fields

    public CameraControl mainCameraControl;

    #endregion

    #region Public fields

    [HideInInspector]
    public Replace CatchReplace;

    [HideInInspector]
    public float screenInchFloat;

    [HideInInspector]
    public float zCamPos;

    public bool replaceMode
    {
        get;
        set;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Turning off sets replace mode and plays the fade in reverse; turning on clears it and plays
    /// the fade forward. In both cases the fade object is activated first.
    /// </summary>
    public void EnableDisableCamera(bool setOff)
    {
        SetFadeActive(true);

        if (setOff) 
        {
            mainCameraControl.isReplace = true;
            mainCameraControl.fadeTween.PlayReverse();
        }
        else
        {
            mainCameraControl.isReplace = false;
            mainCameraControl.fadeTween.PlayForward();
        }
    }

    /// <summary>
    /// Works like the one-argument version, but plays the fade tween only when withFade is true.
    /// </summary>
    public void EnableDisableCamera(bool setOff, bool withFade, bool withHideInterface)
    {
        SetFadeActive(true);

        if (setOff)
        {
            mainCameraControl.isReplace = true;
            if (withFade)
            {
                mainCameraControl.fadeTween.PlayReverse();
            }
        }
        else
        {
            mainCameraControl.isReplace = false;
            if (withFade)
            {
                mainCameraControl.fadeTween.PlayForward();
            }
        }
    }

    /// <summary>
    /// Does nothing when the camera control or its fade object is missing.
    /// </summary>
    private void SetFadeActive(bool value)
    {
        if (mainCameraControl != null && mainCameraControl.fade != null) 
        {
            mainCameraControl.fade.SetActive(value);
        }
    }

    public void EnableDisableFade(bool enable)
    {
        if (enable)
        {
            mainCameraControl.fadeTween.PlayReverse();
        }
        else
        {
            mainCameraControl.fadeTween.PlayForward();
        }
    }

    /// <summary>
    /// Divides the diagonal in pixels by dpi. Example: 1920×1080 at 440 dpi gives about 2203 / 440
    /// ≈ 5.0 inches. When dpi reports zero, 7 is used instead.
    /// </summary>
    public void InitScreenInch()
    {
        if (Math.Abs(Screen.dpi)< 0.0001f)
        {
            screenInchFloat = 7f;
        }
        else
        {
            var heightSqr = Screen.width * Screen.width;
            var widthSqr = Screen.height * Screen.height;
            float sum = heightSqr + widthSqr;
            sum = Mathf.Sqrt(sum);
            screenInchFloat = sum / Screen.dpi;
        }

    }
    #endregion
}
