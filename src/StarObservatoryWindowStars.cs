/*
 * Spawns the star objects as children of this transform and destroys them in UnloadStars.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StarObservatoryWindowStars : MonoBehaviour
{
    [SerializeField]
    private GameObject starItemPrefab;

    private StarObservatoryWindowStarItem[] starsItems;
    private SearchDTO searchDTO;

    private List<GameObject> objectsToDestroy = new List<GameObject>();

    public void Initialize(SearchDTO searchDTO)
    {
        this.searchDTO = searchDTO;
        CreateStarsItems();
    }

    public void CreateStarsItems()
    {
        // The first Stars entry supplies both the count (its value) and the sprite sid (its key)
        // for every star.
        starsItems = new StarObservatoryWindowStarItem[searchDTO.Stars.First().Value];

        for (int i = 0; i < starsItems.Length; i++)
        {
            var res = Instantiate(starItemPrefab, transform);
            starsItems[i] = res.GetComponent<StarObservatoryWindowStarItem>();
            starsItems[i].Initialize(searchDTO.Stars.First().Key);
            // Each instance is tracked here so that UnloadStars can destroy it; a second
            // CreateStarsItems call adds to the same list.
            objectsToDestroy.Add(res);
        }
    }

    public void UnloadStars()
    {
        for(int i = 0; i < objectsToDestroy.Count; i++)
        {
            Destroy(objectsToDestroy[i]);
        }
    }
}
