/*
 * A star that places itself at a random local position and, when scored, fades out, jumps to a new
 * spot and fades back in using its scale and alpha tweens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StarObservatoryWindowStarItem : MonoBehaviour
{
    [SerializeField]
    private UI2DSprite icon;
    [SerializeField]
    TweenScale tweenScale;
    [SerializeField]
    TweenAlpha tweenAlpha;

    public void Initialize(string sid)
    {
        icon.sprite2D = SpriteManager.instance.GetSprite(sid);
        RandomizePosition(true);
    }

    public void RandomizePosition(bool isFirstInit = false)
    {
        if (isFirstInit)
        {
            // Random.Range with ints excludes the upper bound, so x falls in -580..474 and y in
            // -220..191.
            var posX = Random.Range(-580, 475);
            var posY = Random.Range(-220, 192);

            transform.localPosition = new Vector3(posX, posY, 0);
        }
        else
        {
            StartCoroutine(WaitForNewStarDisappear());
        }
    }

    IEnumerator WaitForNewStarDisappear()
    {
        OnDisappear();
        // The wait matches the 0.5 second disappear tweens, so the jump happens once the star has
        // faded out.
        yield return new WaitForSeconds(0.5f);
        var posX = Random.Range(-580, 475);
        var posY = Random.Range(-220, 192);
        transform.localPosition = new Vector3(posX, posY, 0);
        OnAppear();
    }

    public void OnAppear()
    {
        tweenScale.enabled = true;
        tweenScale.duration = 0.2f;
        // Appearing plays the same tweens in reverse, over 0.2 seconds.
        tweenScale.PlayReverse();

        tweenAlpha.enabled = true;
        tweenAlpha.duration = 0.2f;
        tweenAlpha.PlayReverse();
    }

    public void OnDisappear()
    {
        tweenScale.enabled = true;
        tweenScale.duration = 0.5f;
        tweenScale.PlayForward();

        tweenAlpha.enabled = true;
        tweenAlpha.duration = 0.5f;
        tweenAlpha.PlayForward();
    }
}
