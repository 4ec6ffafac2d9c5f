/*
 * Shows a quest arrow after a delay and removes it on a timer. Initialize hides the sprite and
 * children; one second later they are shown, and the GameObject is destroyed DESTROY_DELAY (5)
 * seconds after that.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestArrowController : TipController {
    private UISprite sprite;

    private const float DESTROY_DELAY = 5;

    public void Initialize() {
        sprite = GetComponent<UISprite>();
        sprite.enabled = false;
        NGUITools.SetActiveChildren(gameObject, false);
        
        // Invoke finds the method by name, so renaming HandleCloseLastWindow stops the reveal.
        Invoke("HandleCloseLastWindow", 1f);
    }
    
    private void HandleCloseLastWindow() {
        sprite.enabled = true;
        NGUITools.SetActiveChildren(gameObject, true);
        StartCoroutine(DelayedDestroy(DESTROY_DELAY));
    }

    private void switchOffHandler(bool enabled) {
        if (!enabled) {
            StopAllCoroutines();
            StartCoroutine(DelayedDestroy(0.5f));
        }
    }

    private IEnumerator DelayedDestroy(float delay) {
        yield return new WaitForSeconds(delay);
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        WindowManager.OnCloseLastWindow -= HandleCloseLastWindow;
    }
}
