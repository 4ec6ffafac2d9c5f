/*
 * Raises the target frame rate to maxFPS while the left mouse button is held, and drops it to
 * minFPS once timeToWait seconds pass after release.
 */
using UnityEngine;
using System.Collections;

public class FPSControl : MonoBehaviour
{
    public int minFPS, maxFPS;
    public float timeToWait;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	    if (Input.GetMouseButtonDown(0))
	    {
	        // Cancels a pending drop, so pressing again before the delay ends keeps maxFPS.
	        StopCoroutine("wait");
            Application.targetFrameRate = maxFPS;
	    }
	    else if (Input.GetMouseButtonUp(0))
	    {
	        StartCoroutine("wait");
	    }
	}

    IEnumerator wait()
    {
        yield return new WaitForSeconds(timeToWait);
        timeElapsed();
    }

    void timeElapsed()
    {
        Application.targetFrameRate = minFPS;
    }
}
