/*
 * Forwards setup and the enable/disable calls to every serialized boost item in array order; the
 * panel keeps no state beyond that array.
 */
using System.Collections.Generic;
using UnityEngine;

public class StarObservatoryWindowBoostPanel : MonoBehaviour
{
    [SerializeField]
    private StarObservatoryWindowBoostsItem[] boostsItems;

    public void Initialize(Search search, List<string> sids, List<int> prices)
    {
        for(int i = 0; i < boostsItems.Length; i++)
        {
            // Item i gets sids[i] and prices[i], so both lists need at least as many entries as
            // boostsItems.
            boostsItems[i].Initialize(search, sids[i], prices[i]);
        }
    }

    public void EnabledBoosts()
    {
        for(int i = 0; i < boostsItems.Length; i++)
        {
            boostsItems[i].EnabledBoosts();
        }
    }

    public void DisabledBoosts()
    {
        for (int i = 0; i < boostsItems.Length; i++)
        {
            boostsItems[i].DisabledBoosts();
        }
    }
}
