/*
 * Plays one of four effects on each SpawnParticles call, rotating through them with a counter: 0
 * haze, 1 explosions, 2 sparks, 3 bubbles. Awake seeds the counter at 0, 1 or 2, because the
 * integer Random.Range excludes its maximum, so bubbles never come first. For example, a seed of 2
 * gives sparks, bubbles, haze, explosions. Explosions and sparks run as coroutines that scatter
 * short-lived clones within radius.
 */
using UnityEngine;
using System.Collections;

public class ParticleSpawner : MonoBehaviour {

	public float radius;

	public ParticleSystem bubbles;
	public ParticleSystem explosion;
	public int explosionsCount;
	public float explosionsInterval;
	public ParticleSystem sparks;
	public int sparksCount;
	public float sparksInterval;
    public GameObject[] Hazes;
    public float hazeInterval;
    private int counter;

    private void Awake()
    {
        counter = Random.Range(0, 3);
    }
    public void SpawnParticles()
    {
        switch (counter)
        {
            case 3:
                SpawnBubbles();
                break;
            case 1:
                StartCoroutine(SpawnExplosions());
                break;
            case 2:
                StartCoroutine(SpawnSparks());
                break;
            case 0:
                StartCoroutine(SpawnHaze());
                break;
        }
        counter++;
        // Wraps back to 0 after bubbles so the cycle repeats.
        counter = counter % 4;
    }

	void SpawnBubbles()
	{
        bubbles.Play ();
	}

	IEnumerator SpawnExplosions()
	{
        int count = 0;
        while (count < explosionsCount)
		{
            // Shrinking the radius by 0.1 keeps explosion centers slightly inside the gizmo
            // circle; each clone is destroyed after one second, whatever the interval.
            var randomVector = Random.insideUnitCircle * (radius-0.1f);
            var clone = Instantiate (explosion, explosion.transform.position + (Vector3)randomVector, Quaternion.identity);

            clone.Play ();
            count++;
            Destroy (clone.gameObject, 1f);
            yield return new WaitForSeconds (explosionsInterval);
		}
	}

	IEnumerator SpawnSparks()
	{
        int count = 0;
        while (count < sparksCount)
		{
            var randomVector = Random.insideUnitCircle * radius;
            var clone = Instantiate(sparks, sparks.transform.position + (Vector3)randomVector, Quaternion.identity);
            
			clone.Play ();
            Destroy (clone.gameObject, 1f);
            count++;
            yield return new WaitForSeconds (sparksInterval);
		}
	}

    IEnumerator SpawnHaze()
    {
        foreach(var haze in Hazes)
        {
            haze.SetActive(true);
            yield return new WaitForSeconds(hazeInterval);
        }
        // All hazes are switched off one second after the last wait, so the last one stays on for
        // at least that second.
        Invoke("DisableHazes", 1.0f);
    }

    void DisableHazes()
    {
        foreach (var haze in Hazes)
        {
            haze.SetActive(false);
        }
    }
	private void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere (transform.position, radius);
	}
}
