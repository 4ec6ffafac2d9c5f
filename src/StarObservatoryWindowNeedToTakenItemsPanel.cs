/*
 * Mirrors searchDTO.NeedToTakeGalaxies into the slot array by index, refreshing after every take
 * and on the items booster; UnsubscribeOnUpdate removes both handlers.
 */
using UnityEngine;

public class StarObservatoryWindowNeedToTakenItemsPanel : MonoBehaviour
{
    [SerializeField]
    private StarObservatoryWindowNeedToTakenItem[] needToTakenItems;

    private SearchDTO searchDTO;

    public void Initialize(SearchDTO searchDTO)
    {
        this.searchDTO = searchDTO;
        UpdateItems(0);
        // OnItemTaken is an Action<int>, so it binds to the int overload, which ignores the points
        // and refreshes without the pulse.
        StarObservatoryWindowItem.OnItemTaken += UpdateItems;
        Search.OnChangeItemsBooster += UpdateItems;
    }

    private void UpdateItems(int temp = 0)
    {
        for(int i = 0; i < needToTakenItems.Length; i++)
        {
            // Slot i shows NeedToTakeGalaxies[i], so the list needs at least as many entries as
            // needToTakenItems.
            needToTakenItems[i].Initialize(searchDTO.NeedToTakeGalaxies[i]);
        }
    }

    private void UpdateItems()
    {
        for (int i = 0; i < needToTakenItems.Length; i++)
        {
            needToTakenItems[i].UpdateItem(searchDTO.NeedToTakeGalaxies[i]);
        }
    }

    public void UnsubscribeOnUpdate()
    {
        StarObservatoryWindowItem.OnItemTaken -= UpdateItems;
        Search.OnChangeItemsBooster -= UpdateItems;
    }
}
