/*
 * Leaderboard window that builds one row per player score when GameRatingManager raises
 * OnGetPostResult, sorted from high to low. A failed request closes the window. Opening shifts the
 * grid left when the rating has ended. Closing destroys the rows and asks the manager to check the
 * rating's end.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LeaderboardWindow : Window
{
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private GameObject leaderboardItemPrefab;
	[SerializeField]
	private UIGrid laederboardItemsGrid;
	private List<LeaderboardItem> leaderboardItems;
	private List<int> ratingsOfCurrentRoom;

	private void Start()
	{
		SetLocales();
	}

	private void SetData()
	{
		ratingsOfCurrentRoom = GameRatingManager.instance.GetAllRatingsOfRoom;
		leaderboardItems = new List<LeaderboardItem>();
	}

	private void SetLocales()
	{
		titleLabel.text = Lang.localeDictionary["flash:1524663434409"];
	}

	private void Initialization()
	{
		if (GameRatingManager.instance.isRatingEnd)
		{
			// The grid's x is -80 after the rating ends and 0 before.
			laederboardItemsGrid.transform.localPosition = new Vector3(-80f, 40f);
		}
		else
		{
			laederboardItemsGrid.transform.localPosition = new Vector3(0f, 40f);
		}
	}

	private void InitializationLeaderboardItems()
	{
		// Example: scores 50, 80, 20 become rows 80, 50, 20 with ids 0, 1, 2, and those ids index
		// the rewards.
		List<GameRatingManager.PlayersScoreData> list = GameRatingManager.instance.playersScore.OrderByDescending((GameRatingManager.PlayersScoreData x) => x.Score).ToList();
		foreach (GameRatingManager.PlayersScoreData item in list)
		{
			LeaderboardItem component = NGUITools.AddChild(laederboardItemsGrid.gameObject, leaderboardItemPrefab).GetComponent<LeaderboardItem>();
			// Tracked so that ClearObjects removes the rows when the window closes.
			objectsToClear.Add(component.gameObject);
			component.InitializationPlayerScore(list.IndexOf(item), item);
		}
		// The grid is enabled only after all rows are added.
		laederboardItemsGrid.enabled = true;
	}

	private void Close()
	{
		CloseWindow();
	}

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, contentParams);
		Initialization();
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		ClearObjects();
		GameRatingManager.instance.CheckEndRating();
	}

	private void OnEnable()
	{
		// Handlers are attached only while the window is enabled and removed in OnDisable, so a
		// disabled window gets no callbacks.
		GameRatingManager.instance.OnGetPostResult += InitializationLeaderboardItems;
		GameRatingManager.instance.OnFailedRequest += Close;
	}

	private void OnDisable()
	{
		GameRatingManager.instance.OnGetPostResult -= InitializationLeaderboardItems;
		GameRatingManager.instance.OnFailedRequest -= Close;
	}
}
