/*
 * Every half second after enabling, checks whether the particle system and its children are still
 * alive; once they are finished, it deactivates the object when OnlyDeactivate is set and
 * otherwise destroys it.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class WFX_AutoDestructShuriken : MonoBehaviour
{
    public bool OnlyDeactivate;
    void OnEnable()
    {
        this.StartCoroutine("CheckIfAlive");
    }

    System.Collections.IEnumerator CheckIfAlive()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            if (!GetComponent<ParticleSystem>().IsAlive(true))
            {
                if (OnlyDeactivate)
                {
                    this.gameObject.SetActive(false);
                }
                else
                {
                    Destroy(this.gameObject);
                }
                break;
            }
       }
    }
}
