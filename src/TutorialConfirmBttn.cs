/*
 * Tutorial step for the confirm button of a replace panel. MarkWithArrow(true) attaches a pulsing
 * shine child sprite, and Update keeps it drawn just behind the button. The first MouseUp forwards
 * to ConfirmReplace, notifies the tutorial tent, whitens the panel's cancel button, removes any
 * markers and destroys this component.
 */
using System.Collections;
using UnityEngine;

public class TutorialConfirmBttn : MonoBehaviour, ITutorialUnit
{
    GameObject instantiatedArrow;
    GameObject confirmShine;
    bool wasClicked;

    private SpriteRenderer _shineRenderer;
    private SpriteRenderer _currentSpriteRenderer;

    public void MouseDown()
    {
    }

    public void MouseUp()
    {
        if (!wasClicked)
        {
            GetComponent<ConfirmReplace>().MouseUp();
            TutorialController.instance.tutorialTent.ConfirmButtonClicked();
            transform.parent.GetComponent<ConfirmReplacePanel>().cancel.GetComponent<SpriteRenderer>().color = Color.white;

            if (instantiatedArrow != null) Destroy(instantiatedArrow);
            if (confirmShine != null) Destroy(confirmShine);
            wasClicked = true;
            // Destroying only this component leaves the button GameObject and its ConfirmReplace
            // in place.
            Destroy(this);
        }
    }

    public void MarkWithArrow(bool onShine)
    {
        // With onShine false the method does nothing.
        if (onShine)
        {
            // Any existing child, such as a shine from an earlier call, keeps a second shine from
            // being added.
            if (gameObject.transform.childCount > 0)
                return;

            confirmShine = new GameObject();
            confirmShine.transform.parent = gameObject.transform;
            confirmShine.transform.localPosition = new Vector3(0.01f, 0.025f, 0f);
            confirmShine.transform.localScale = Vector3.one;
            confirmShine.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
            confirmShine.AddComponent<SpriteRenderer>();
            _currentSpriteRenderer = GetComponent<SpriteRenderer>();
            _shineRenderer = confirmShine.GetComponent<SpriteRenderer>();
            _shineRenderer.sprite = SpriteManager.instance.shineForConfirmButton;
            _shineRenderer.material = _currentSpriteRenderer.material;
            _shineRenderer.sortingLayerName = "OverCloud";
            // Using the button's material and a sorting order one below it puts the shine behind
            // the button, and Update repeats this every frame so the shine follows later order
            // changes.
            _shineRenderer.sortingOrder = _currentSpriteRenderer.sortingOrder - 1;
            _shineRenderer.color = new Color32(255, 255, 255, 255);


            confirmShine.AddComponent<TweenScale>();
            TweenScale scaleScriptForShine = confirmShine.GetComponent<TweenScale>();
            // The PingPong tween pulses the shine between 75% and full size over one second.
            scaleScriptForShine.from = new Vector3(0.75f, 0.75f, 1f);
            scaleScriptForShine.to = new Vector3(1.0f, 1.0f, 1f);
            scaleScriptForShine.style = UITweener.Style.PingPong;
            scaleScriptForShine.duration = 1.0f;

            return;
        }
    }

    void Update()
    {
        if (_shineRenderer)
        {
            _shineRenderer.sortingOrder = _currentSpriteRenderer.sortingOrder - 1;
        }
    }

    /// <summary>
    /// Starts an endlessly looping iTween punch of the object along x by one unit over 2.5 seconds.
    /// </summary>
    void PunchPosition(GameObject punchObject)
    {
        Hashtable ht = new Hashtable();
        ht.Add("x", 1);
        ht.Add("looptype", iTween.LoopType.loop);
        ht.Add("time", 2.5f);
        iTween.PunchPosition(punchObject, ht);
    }
}
