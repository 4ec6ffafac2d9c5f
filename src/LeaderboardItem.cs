/*
 * One leaderboard row for a player, with name, score, photo and the reward for the row's place.
 * The window calls InitializationPlayerScore with the row's rank, which picks the reward for the
 * current room level. The local player's row glows. Once the rating has ended, that row offers a
 * button that grants the reward treasure and records the claim in the saved rating entry.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class LeaderboardItem : MonoBehaviour
{
	[SerializeField]
	private Texture defaultPhoto;
	[SerializeField]
	private UILabel facebookName;
	[SerializeField]
	private UITexture facebookPhoto;
	[SerializeField]
	private UILabel scoreLabel;
	[SerializeField]
	private UI2DSprite rewardSprite;
	[SerializeField]
	private UILabel resultTitleLabel;
	[SerializeField]
	private UILabel rewardTitleLabel;
	[SerializeField]
	private UILabel rewardPlaceLabel;
	[SerializeField]
	private UILabel takeRewardButtonLabel;
	[SerializeField]
	private GameObject takeRewardButton;
	[SerializeField]
	private UISprite glowSprite;
	[SerializeField]
	private LeaderboardWindow mainWindow;
	/// <summary>
	/// Zero-based rank of the row, used as the index into the rating rewards.
	/// </summary>
	private int id;
	/// <summary>
	/// Compared with the local platform id to find the player's own row.
	/// </summary>
	private string fk;

	private void Start()
	{
		SetLocales();
	}

	private void SetLocales()
	{
		resultTitleLabel.text = Lang.localeDictionary["flash:1525336800533"] + ":";
		rewardTitleLabel.text = Lang.localeDictionary["flash:1521539520288"] + ":";
		takeRewardButtonLabel.text = Lang.localeDictionary["flash:1480443546989"];
	}

	private void UpdateLocales()
	{
		rewardPlaceLabel.text = "тут шото надо";
	}

	private void UpdateButtons()
	{
		// The button shows only when the rating has ended, this is the player's row, and the first
		// saved rating entry is still 0.
		NGUITools.SetActive(takeRewardButton, GameRatingManager.instance.isRatingEnd && CheckUser() && GameRatingManager.instance.gameRatingSave[GameRatingManager.instance.gameRatingSave.Keys.First()] == 0);
		NGUITools.SetActive(glowSprite.gameObject, CheckUser());
	}

	private bool CheckUser()
	{
		if (fk == SocialNetworking.instance.platformId)
		{
			return true;
		}
		return false;
	}

	public void InitializationPlayerScore(int id, GameRatingManager.PlayersScoreData item)
	{
		this.id = id;
		fk = item.FK;
		scoreLabel.text = item.Score.ToString();
		facebookName.text = item.Name;
		StartCoroutine(LoadFacebookPhoto(item.Photo));
		// The reward entry is Rewards[id].RewardByLevel[currentRoomLevel - 1], so level 1 reads
		// index 0. The icon name is looked up among material sprites first, then among shop
		// sprites.
		rewardSprite.sprite2D = ((SpriteManager.instance.GetMaterialSpriteByName(GameRatingManager.instance.GetGameRatingData.gameRatingData.Rewards[id].RewardByLevel[GameRatingManager.instance.currentRoomLevel - 1].Icon) != null) ? SpriteManager.instance.GetMaterialSpriteByName(GameRatingManager.instance.GetGameRatingData.gameRatingData.Rewards[id].RewardByLevel[GameRatingManager.instance.currentRoomLevel - 1].Icon) : SpriteManager.instance.GetShopSpriteByName(GameRatingManager.instance.GetGameRatingData.gameRatingData.Rewards[id].RewardByLevel[GameRatingManager.instance.currentRoomLevel - 1].Icon));
		UpdateLocales();
		UpdateButtons();
	}

	public void TakeReward()
	{
		Treasures.instance.Generate(GameRatingManager.instance.GetGameRatingData.gameRatingData.Rewards[id].RewardByLevel[GameRatingManager.instance.currentRoomLevel - 1].Treasure);
		// Setting the entry to 1 hides the button on the UpdateButtons call that follows.
		GameRatingManager.instance.gameRatingSave[GameRatingManager.instance.gameRatingSave.Keys.First()] = 1;
		UpdateButtons();
		GameRatingManager.instance.CheckEndRating();
	}

	private IEnumerator LoadFacebookPhoto(string photoLink)
	{
		string decodedPhotoLink = SocialNetworking.DecodingPhotoLink(photoLink);
		// The default photo shows while loading and stays there on error.
		facebookPhoto.mainTexture = defaultPhoto;
		WWW www = new WWW(decodedPhotoLink);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			facebookPhoto.mainTexture = www.texture;
		}
		else
		{
			facebookPhoto.mainTexture = defaultPhoto;
		}
		www.Dispose();
	}
}
