/*
 * Plays ambient effects one at a time. After a random wait between minDelayTime and maxDelayTime
 * seconds, it starts one randomly chosen area. When that area reports it has finished, the next
 * wait begins. With an empty array nothing starts.
 */
using UnityEngine;
using System.Collections;
using System;

public class FXAreaManagerDemo : MonoBehaviour
{
    public FXArea[] fxArea;
    private FXArea curArea;

    public float minDelayTime = 10f;
    public float maxDelayTime = 60f;

    void Start()
    {
        if (fxArea.Length == 0)
            return;

        foreach (var item in fxArea)
        {
            item.Initialize();
        }

        StartCoroutine(waitForStart());
    }

    void StartNewArea()
    {
        // The integer Range excludes its upper bound, so the index always stays inside the array.
        int rndIndex = UnityEngine.Random.Range(0, fxArea.Length);
        curArea = fxArea[rndIndex];
        curArea.FXFinished += new EventHandler(fxFinishHandler);
        curArea.CreateFX();
    }

    void fxFinishHandler(object sender, EventArgs e)
    {
        // Unsubscribing before the next wait keeps an area that is picked again from calling this
        // handler twice.
        curArea.FXFinished -= new EventHandler(fxFinishHandler);
        StartCoroutine(waitForStart());
    }

    IEnumerator waitForStart()
    {
        float delayTime = UnityEngine.Random.Range(minDelayTime, maxDelayTime);
        yield return new WaitForSeconds(delayTime);
        StartNewArea();
    }
}
