/*
 * Fades a group of sprites to partial transparency while their lowest edge is near the bottom of
 * the main camera's view, and restores them otherwise. While the object is visible and the game is
 * not in the tutorial, a coroutine polls every 0.2 seconds. Each poll starts the fade-out or
 * fade-in coroutine and stops the opposite one. When a fade finishes, all child colliders are
 * disabled or re-enabled to match. The first renderer's alpha stands for the whole group.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ViewportTrans : MonoBehaviour
{
    private List<SpriteRenderer> rends;
    public Collider[] p_col;
    private float yOffset = 0.05f;
    private float minAlpha = 0.3f;
    private float alphaSpeed = 2f;

    void Awake()
    {

        // The object's own renderer goes in first, so rends[0] is its own renderer when there is
        // one. GetComponentsInChildren also returns this object's renderer, so that renderer can
        // appear twice.
        rends = new List<SpriteRenderer>(5);
        SpriteRenderer rend = GetComponent<SpriteRenderer>();
        if (rend != null)
        {
            rends.Add(rend);
        }

        SpriteRenderer[] temp_rends = GetComponentsInChildren<SpriteRenderer>();
        if (temp_rends != null)
        {
            foreach (SpriteRenderer rd in temp_rends)
            {
                rends.Add(rd);
            }
        }

        p_col = GetComponentsInChildren<Collider>();

        // Throws when no sprite renderer exists, because every fade and check reads rends[0].
        if (rends.Count == 0)
        {
            throw new System.Exception("ViewportTrans: can't find \"SpriteRenderer\" component");
        }
            
    }

    private void checkViewPort()
    {
        if (MiniGamesManager.Instance.isMiniGamePlaying)
        {
            return;
        }
        var cam = Camera.main;

        // The bounds minimum is the sprite's lowest corner, and fading starts when its viewport y
        // drops below yOffset (0.05). No check runs while a mini game is playing.
        var upperPoint = cam.WorldToViewportPoint (rends[0].bounds.min);

        bool bottomCond = upperPoint.y < yOffset;
        
        // Fading also requires the camera to be more than one unit above CameraControl's lower
        // edge limit.
        if (bottomCond && cam.transform.position.y > cam.gameObject.GetComponent<CameraControl>().edge.EdgeYmin + 1f)
        {
            var alpha = rends [0].color.a;
            // The group is skipped unless it is fully opaque, so a fade-out only starts from alpha
            // 1.
            if (alpha < 1f)
            {
                return;
            }
            
            StopCoroutine("fromAlpha");
            StartCoroutine("toAlpha");            
        }
        else
        {
            var alpha = rends [0].color.a;
            // Nothing happens when the group is already opaque. Otherwise it fades back in from
            // whatever alpha it had reached.
            if (alpha >= 1f)
            {
                return;
            }
            StopCoroutine("toAlpha");
            StartCoroutine("fromAlpha");
        }
    }

    private IEnumerator check()
    {
		// In the tutorial the polling loop never starts, so the sprites keep their current alpha.
		if (WorldManager.instance.worldState == WorldState.TUTORIAL)
		{
			yield break;
		}
        while (true)
        {
            checkViewPort();
            yield return new WaitForSeconds(0.2f);
        }
    }

    private void setAlphaAll(IEnumerable<SpriteRenderer> rs, float alpha)
    {
        foreach (var r in rs)
        {
            var c = r.color;
            c.a = alpha;
            r.color = c;
        }
    }

    private IEnumerator toAlpha()
    {
        var alpha = rends[0].color.a;
        // At alphaSpeed 2, fading from 1 down to 0.3 takes about 0.35 seconds, and the final call
        // snaps the alpha to exactly 0.3.
        while (alpha > minAlpha)
        {
            alpha -= Time.deltaTime * alphaSpeed;
            setAlphaAll(rends, alpha);
            yield return null;
        }
        setAlphaAll(rends, minAlpha);

        if (p_col.Length > 0)
        { 
            foreach (var collider in p_col)
            {
                collider.enabled = false;
            }
        }
    }

    private IEnumerator fromAlpha()
    {
        var alpha = rends[0].color.a;
        while (alpha < 1f)
        {
            alpha += Time.deltaTime * alphaSpeed;
            setAlphaAll(rends, alpha);
            yield return null;
        }
        setAlphaAll(rends, 1f);

        if (p_col.Length > 0)
        { 
            foreach (var collider in p_col)
            {
                collider.enabled = true;
            }
        }
    }

    /// <summary>
    /// Polling runs only between the visible and invisible callbacks for this renderer.
    /// </summary>
    void OnBecameVisible()
    {
        StartCoroutine("check");
    }

    void OnBecameInvisible()
    {
        StopCoroutine("check");
    }
}
