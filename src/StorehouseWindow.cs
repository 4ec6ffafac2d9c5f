/*
 * A popup that closes on a click, or once a drag grows past a threshold relative to the screen.
 * Initialization has an empty body, so opening only reads the parameters and scales the window up
 * from zero over 0.5 s.
 */
using System;
using LitJson;
using UnityEngine;
using System.Collections;

public class StorehouseWindow : Window
{
    public UI2DSprite unitSprite;
    public UILabel levelLabel;
    public GameObject buttonUpgrade;
    public UILabel productUnitName;
    public UISprite progressBar;
    public UILabel progressLabel;
    public Vector2 delta;
    public UILabel upgradeLabel;
    public GameObject upgradeButtonParticles;

    public void Initialization(JsonData data, bool needButonShine = false)
    {
    }

    public void CancelClick()
    {
        NGUITools.SetActive(base.gameObject, false);
    }

    /// <summary>
    /// delta is set as fractions of the screen and turned into pixels here. For example, 0.1 on a
    /// screen 1920 wide gives 192.
    /// </summary>
    private void Start()
    {
        this.delta.x *= Screen.width;
        this.delta.y *= Screen.height;
    }

    /// <summary>
    /// Closes when the total drag on either axis reaches that axis's threshold.
    /// </summary>
    private void OnDrag(Vector2 delta)
    {
        Vector2 vector = new Vector2(Math.Abs(UICamera.currentTouch.totalDelta.x) - this.delta.x, Math.Abs(UICamera.currentTouch.totalDelta.y) - this.delta.y);
        if (vector.x >= 0f || vector.y >= 0f)
        {
            this.CloseWindow(false);
        }
    }

    private void OnClick()
    {
        this.CloseWindow(false);
    }

    /// <summary>
    /// contentParams must not be null. "needButtonShine" is optional and defaults to false.
    /// </summary>
    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id, null);
        if (contentParams.ContainsKey("needButtonShine"))
        {
            this.Initialization(contentParams["data"] as JsonData, (bool)contentParams["needButtonShine"]);
        }
        else
        {
            this.Initialization(contentParams["data"] as JsonData, false);
        }
        iTween.ScaleFrom(base.gameObject, iTween.Hash(new object[]
        {
            "scale",
            Vector3.zero,
            "time",
            0.5f
        }));
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        if (base.transform.localScale.x < 1f)
        {
            base.transform.localScale = Vector3.one;
        }
    }
}
