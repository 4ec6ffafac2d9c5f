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
            onBoosterParticles.SetActive(true);
            if (Stock.instance.GetMaterialCount(System.Convert.ToInt32(sid)) == 0)
            {
                return;
            }
            Stock.instance.Take(System.Convert.ToInt32(sid));
            search.OnOpenMapBoost();
            StartCoroutine(BoxColliderEnabled());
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
        boxCollider.enabled = true;
    }
}
