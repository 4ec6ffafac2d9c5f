/*
 * The open-map boost slot: during a game it spends one unit from stock to start the boost on
 * Search and locks its collider until Search signals that the boost has finished. Outside a game a
 * press shows the tooltip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StarObservatoryWindowOnOpenMapBoost : StarObservatoryWindowBoostsItem
{
    public StarObservatoryWindowOnOpenMapBoost() { }

    public void OnOpenMapBoost()
    {
        if (starObservatoryWindow.isGame)
        {
            if (Stock.instance.GetMaterialCount(System.Convert.ToInt32(sid)) == 0)
            {
                return;
            }
            onBoosterParticles.SetActive(true);
            Stock.instance.Take(System.Convert.ToInt32(sid));
            search.OnOpenMapBoost();
            // The collider turns off after 0.2 seconds and the particles after a further 1.0
            // second; OnBoostFinished turns the collider back on.
            StartCoroutine(BoxColliderEnabled());
            Search.OnOpenMapBoostFinished -= OnBoostFinished;
            Search.OnOpenMapBoostFinished += OnBoostFinished;
        }
        else
        {
            Tip();
        }
    }

    private IEnumerator BoxColliderEnabled()
    {
        yield return new WaitForSeconds(0.2f);
        boxCollider.enabled = false;
        yield return new WaitForSeconds(1.0f);
        onBoosterParticles.SetActive(false);
    }

    private void OnBoostFinished()
    {
        Search.OnOpenMapBoostFinished -= OnBoostFinished;
        boxCollider.enabled = true;
    }
}
