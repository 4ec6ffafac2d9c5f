/*
 * Holds a pool of friend slot items on a grid and fills or blanks them by index.
 * CreateFriendsItems must run first, since InitializeFriend indexes into the list it builds.
 * GetSelectedFriends skips blank slots and ids equal to "1".
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FriendsPoolContainer : MonoBehaviour
{
	[SerializeField]
	private GameObject friendsPoolItemPrefab;
	[SerializeField]
	private UIGrid friendsGrid;
	private readonly List<FriendsPoolItem> _friendPoolItems = new List<FriendsPoolItem>();

	public void CreateFriendsItems(int friendsOnPage)
	{
		// Each call appends friendsOnPage more blank slots and keeps the earlier ones.
		for (int i = 0; i < friendsOnPage; i++)
		{
			GameObject gameObject = NGUITools.AddChild(friendsGrid.gameObject, friendsPoolItemPrefab);
			FriendsPoolItem component = gameObject.GetComponent<FriendsPoolItem>();
			_friendPoolItems.Add(component);
			component.ResetToBlank();
		}
		friendsGrid.Reposition();
	}

	public void InitializeFriend(int index, KeyValuePair<string, InGameFriendData> friendData)
	{
		// Any non-empty key fills the slot, and a null or empty key blanks it. index must be below
		// ItemsCount.
		if (!string.IsNullOrEmpty(friendData.Key) || friendData.Key == "1")
		{
			_friendPoolItems[index].Initialization(friendData.Key, friendData.Value);
		}
		else
		{
			_friendPoolItems[index].ResetToBlank();
		}
	}

	public void SetAllChecked(bool isChecked)
	{
		// Blank slots ignore this, because their IsChecked setter does nothing.
		foreach (FriendsPoolItem friendPoolItem in _friendPoolItems)
		{
			friendPoolItem.IsChecked = isChecked;
		}
	}

	public int ItemsCount()
	{
		return _friendPoolItems.Count;
	}

	public IEnumerable<string> GetSelectedFriends()
	{
		// The query is lazy, so it reflects check states at the time it is enumerated. Blank slots
		// are always unchecked and so left out.
		return from friendItem in _friendPoolItems
			where friendItem.IsChecked && friendItem.FriendId != "1"
			select friendItem.FriendId;
	}
}
