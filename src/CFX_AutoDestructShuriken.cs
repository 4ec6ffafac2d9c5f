/*
 * Removes a finished particle effect: every half second it checks whether the system, children
 * included, is still alive, then deactivates or destroys its object. The check restarts on each
 * enable, and with destroyOnDisable the deactivation path also ends in destruction.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
    public bool OnlyDeactivate;
    public bool destroyOnDisable;

    void OnEnable()
    {
        this.StartCoroutine("CheckIfAlive");
    }

    void OnDisable()
    {
        if (destroyOnDisable)
            Destroy(gameObject);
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
