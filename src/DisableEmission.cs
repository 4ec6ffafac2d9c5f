/*
 * Polls every half second until the particle system has started playing, then turns off its
 * emission after timeEmissionOff seconds.
 */
using UnityEngine;
using System.Collections;

public class DisableEmission : MonoBehaviour
{
    public float timeEmissionOff;

    private ParticleSystem curParticle;

    void Start()
    {
        curParticle = GetComponent<ParticleSystem>();
        StartCoroutine(checkStartPlay());
    }

    IEnumerator checkStartPlay()
    {
        float CHECK_TIME_WAIT = 0.5f;

        while (true)
        {
            yield return new WaitForSeconds(CHECK_TIME_WAIT);

            // curParticle.time above 0 shows that the system has started playing.
            if (curParticle != null && curParticle.time > 0f)
            {
                StartCoroutine(disableEmission());
                yield return null;
            }
        }
    }

    IEnumerator disableEmission()
    {
        yield return new WaitForSeconds(timeEmissionOff);

        if (curParticle != null)
            curParticle.enableEmission = false;
    }
}
