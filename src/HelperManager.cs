/*
 * Scene singleton holding an inspector list that maps a product sid to the sids of objects
 * producing it, for product searches.
 */
using System.Collections.Generic;
using UnityEngine;

public class HelperManager : MonoBehaviour {

	private static HelperManager _instance;

	public static HelperManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<HelperManager>();
			}
			
			return _instance;
		}
	}

    [Header("Если поиск не ищет производителя продукта, то добавить тут")]
	public List<SearchingProductor> productsAndProductors;
}

[System.Serializable]
public class SearchingProductor
{
    public string productSid;
    public List<string> productorsSids;
}
