/*
 * Shows the rating event's points: a title, the player's stock of the rating material as a score,
 * and one item per exchange material. Awake caches the rating data. OpenWindow builds the items,
 * loads a sprite and requests the room from the server, and CloseWindow clears the items and
 * unloads the sprite. While enabled, the window refreshes the score on stock updates and handles
 * GameRatingManager.OnGetRoom, which may open the leaderboard or close this window once the rating
 * has ended.
 */
using System;
using System.Collections;
using System.Linq;
using GameDataModel;
using UnityEngine;

public class PointsWindow : Window
{
    [SerializeField]
    private UILabel titleLabel;

    [SerializeField]
    private UILabel scoreLabel;

    [SerializeField]
    private UI2DSprite otterSprite;

    [SerializeField]
    private GameObject leaderboardButton;

    [SerializeField]
    private GameObject pointsItemPrefab;
    [SerializeField]
    private UIGrid pointsItemGrid;

    private GameRatingData gameRatingData;
    private Sprite loadedSprite;

    private void Awake()
    {
        SetData();
        SetLocales();
    }

    void SetData() {
        // Read only here, in Awake, so every later open reuses this same rating data object.
        gameRatingData = GameRatingManager.instance.GetGameRatingData.gameRatingData;
    }

    private void SetLocales()
    {
        titleLabel.text = Lang.localeDictionary["flash:1524663447240"];
    }

    void Initialization() {
        InitializationPointItems();
        UpdateLocales();
        LoadSprite();
        IdentifyRoom();
    }

    void IdentifyRoom() {
        GameRatingManager.instance.GetRoomByFkFromServer();
    }

    private void UpdateLocales()
    {
        // Also the OnStockUpdate handler, so the score tracks stock changes while the window is
        // enabled.
        scoreLabel.text = Stock.instance.GetMaterialCount(gameRatingData.RatingMaterialSid).ToString();
    }

    void LoadSprite() {
        loadedSprite = Resources.Load<Sprite>("BigSprites/Sales/dgg");
        otterSprite.sprite2D = loadedSprite;
    }

    /// <summary>
    /// The sprite is detached before the asset is unloaded, so the UI2DSprite keeps no reference to
    /// it.
    /// </summary>
    void UnloadSprite() {
        otterSprite.sprite2D = null;
        Resources.UnloadAsset(loadedSprite);
    }

    /// <summary>
    /// Each created item is added to objectsToClear, which CloseWindow empties through
    /// ClearObjects. A null ExchangeMaterials list just leaves the grid empty.
    /// </summary>
    void InitializationPointItems() {
        if (gameRatingData.ExchangeMaterials != null)
        {
            for (int i = 0; i < gameRatingData.ExchangeMaterials.Count; i++)
            {
                PointsItem pointItem = NGUITools.AddChild(pointsItemGrid.gameObject, pointsItemPrefab).GetComponent<PointsItem>();
                objectsToClear.Add(pointItem.gameObject);
                pointItem.Initialization(gameRatingData.ExchangeMaterials[i].FromSid, gameRatingData.ExchangeMaterials[i].ToCount, gameRatingData);
            }
        }
        pointsItemGrid.enabled = true;
    }

    public void OpenLeaderboardWindow() {
        GameRatingManager.instance.GetAllRatingsOfCurrentRoom();
        if (WindowManager.instance.GetWindow<PointsWindow>().gameObject.activeInHierarchy) {
            CloseWindow();
        }
        WindowManager.instance.AddWindowToQueue<LeaderboardWindow>(WindowPriority.OverOtherWindows, null);
        SocialNetworking.instance.StartPushUserDataToServer();
        SocialNetworking.instance.LoadUserSaveFromServerWebRequest();
    }

    /// <summary>
    /// OnGetRoom handler. It always shows the button. Once the rating has ended, a room id longer
    /// than two characters opens the leaderboard; otherwise the first gameRatingSave entry in key
    /// order is set to 1, the end is rechecked and the window closes.
    /// </summary>
    void GetLeaderboardButton() {
        NGUITools.SetActive(leaderboardButton,true);
        if (GameRatingManager.instance.isRatingEnd) {
            if (GameRatingManager.instance.currentRoomId != String.Empty && GameRatingManager.instance.currentRoomId.Length > 2) {
                OpenLeaderboardWindow();
            }
            else {
                GameRatingManager.instance.gameRatingSave[GameRatingManager.instance.gameRatingSave.Keys.First()] = 1;
                GameRatingManager.instance.CheckEndRating();
                CloseWindow();
            }
        }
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
        UnloadSprite();
    }

    private void OnEnable()
    {
        // Paired with the unsubscriptions in OnDisable, so a disabled window stops reacting.
        GameRatingManager.instance.OnGetRoom += GetLeaderboardButton;
        Stock.OnStockUpdate += UpdateLocales;
    }

    private void OnDisable()
    {
        Stock.OnStockUpdate -= UpdateLocales;
        GameRatingManager.instance.OnGetRoom -= GetLeaderboardButton;
    }
}
