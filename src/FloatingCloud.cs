/*
 * Plays this cloud's explosion particles, then destroys the cloud, when its parent Island opens
 * the zone matching zoneId. OpenZone plays the systems half a second apart while CheckParticleTime
 * polls them and hides each one after about three seconds of play.
 */
using System.Collections;
using UnityEngine;

public class FloatingCloud : MonoBehaviour
{
    public ParticleSystem[] explosionParticles;

    /// <summary>
    /// Compared as text with the id that OnZoneOpen passes, so zoneId 3 matches "3".
    /// </summary>
    [HideInInspector] public int zoneId;
    private float[] particleTime;
    private Island parentIsland;

    private float coef;

    private void Start()
    {
        Initialize();
        Subscribe();
    }

    private void Initialize()
    {
        parentIsland = GetComponentInParent<Island>();
    }

    private void Subscribe()
    {
        // With no Island among the parents, nothing subscribes and the cloud never opens.
        if (parentIsland != null)
            parentIsland.OnZoneOpen += ShowPartycles;
    }

    private void OnDestroy()
    {
        // Removes the handler so the island's event no longer calls into this destroyed cloud.
        if (parentIsland != null)
            parentIsland.OnZoneOpen -= ShowPartycles;
    }

    private void ShowPartycles(string mapId)
    {
        if (zoneId.ToString() == mapId)
            StartCoroutine(OpenZone(true));
    }

    private IEnumerator OpenZone(bool needPlay)
    {
        StartCoroutine(CheckParticleTime());
        if (needPlay)
        {
            coef = 0.5f / (explosionParticles.Length * 0.5f / Time.deltaTime);
            foreach (var particle in explosionParticles)
            {
                if (particle == null)
                {
                    // The first empty slot ends the sequence, so later systems are not played.
                    break;
                }

                particle.Play();
                yield return new WaitForSeconds(0.5f);
            }
        }

        // With three systems, they start playing at 0, 0.5 and 1 seconds, and the object is
        // destroyed at 4 seconds.
        yield return new WaitForSeconds(2.5f);
        StopCoroutine(CheckParticleTime());
        Destroy(gameObject);
    }

    private IEnumerator CheckParticleTime()
    {
        particleTime = new float[explosionParticles.Length];
        for (int a = 0; a < explosionParticles.Length; a++)
        {
            particleTime[a] = 0;
        }

        var PARTICLE_TIME_PLAY = 3f;
        var CHECK_TIME = 0.1f;
        while (true)
        {
            yield return new WaitForSeconds(CHECK_TIME);
            for (int a = 0; a < explosionParticles.Length; a++)
            {
                // Only systems that have started playing accumulate time.
                if (explosionParticles[a].time > 0)
                {
                    particleTime[a] += CHECK_TIME;
                    // This is reached after about 30 polls of 0.1 seconds each.
                    if (particleTime[a] >= PARTICLE_TIME_PLAY)
                    {
                        // The child systems are gathered before the parent is hidden, and then
                        // they are hidden too.
                        var children = explosionParticles[a].GetComponentsInChildren<ParticleSystem>();
                        explosionParticles[a].gameObject.SetActive(false);
                        for (int i = 0; i < children.Length; i++)
                        {
                            children[i].gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }
}
