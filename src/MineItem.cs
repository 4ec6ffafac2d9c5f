/*
 * Drives one tile of the mine grid. Initialization reads the saved MineItemValue and picks the
 * tile's sprite. UpdateBorder and UpdateFogBorder redraw edges and fog from a neighbour's state.
 * Trigger callbacks from a dragged tool highlight the tile and report it to MineWindow. Kick
 * spends a material, lowers mineItemValue.capacity, opens chests into loot, and at capacity 0 runs
 * DestroyWithDelay and then DestroyItem, which turn the tile Empty and make MineWindow refresh its
 * neighbours and check for a new floor. Kick and the destroy path change mineItemValue.type and
 * myTileType together, so both must describe the same state.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class MineItem : MonoBehaviour {
	/// <summary>
	/// Main tile image; Initialization, Kick and DestroyItem set or clear it.
	/// </summary>
	[SerializeField] private UI2DSprite sprite;
	[SerializeField] private UI2DSprite[] spriteBorders;
	[SerializeField] private GameObject[] spriteFogBorders;
	[SerializeField] private ParticleSystem kickParticle;
	[SerializeField] private ParticleSystem brakeParticle;
	[SerializeField] private Sprite treasureSprite;
	[SerializeField] private Sprite brokenSprite;
	[SerializeField] private UI2DSprite additionalSprite;
	[SerializeField] private UI2DSprite chestCloseSprite;
	[SerializeField] private UI2DSprite chestOpenSprite;
	[SerializeField] private UI2DSprite chestOpenCapSprite;
    /// <summary>
    /// Tint applied by Switch(true) while a tool hovers over the tile.
    /// </summary>
    [SerializeField] private Color dynamiteSwitch;
    public GameObject fogGO;
    /// <summary>
    /// Set when an opened chest begins fading in DestroyWithDelay. If the object is disabled
    /// mid-coroutine, Unity stops the coroutine, so OnEnable uses this flag to start the removal
    /// again.
    /// </summary>
    private bool isChestDestroyed;
    private string borderName;

    private string path = "BigSprites/MineMG/";
    public MineTileType myTileType;
    public MineItemValue mineItemValue;
    public MineTileType underFogType;
    private JsonData _data;
    [HideInInspector]
    public bool isHovered = false;

    /// <summary>
    /// Tints the main sprite, every border, the overlay and the closed chest, but not the open
    /// chest sprites, and records the hover in isHovered.
    /// </summary>
    public void Switch(bool isSwitch)
    {
        isHovered = isSwitch;
        sprite.color = isSwitch ? dynamiteSwitch : Color.white;
        foreach (UI2DSprite border in spriteBorders)
            border.color = isSwitch ? dynamiteSwitch : Color.white;
        additionalSprite.color = isSwitch ? dynamiteSwitch : Color.white;
        chestCloseSprite.color = isSwitch ? dynamiteSwitch : Color.white;
    }

    private void OnTriggerEnter(Collider collision)
    {
        // Only a collider named "ItemSprite" counts, and a fogged tile ignores it. OnTriggerExit
        // skips the fog check, so leaving a tile clears its highlight even if fog came back
        // meanwhile.
        if (collision.name != "ItemSprite" || fogGO.activeSelf) return;
        collision.GetComponent<MineDragItem>().isOnMineItem = true;

        Switch(true);

        // Any tag other than hammer or dynamite is reported as mercury.
        if (collision.tag == "MineHammer")
            MineWindow.Instance.SwithHammer(this, true);
        else if(collision.tag == "MineDynamite")
            MineWindow.Instance.SwitchDynamite(this, true);
        else MineWindow.Instance.SwitchMercury(this, true);
    }

    private void OnTriggerExit(Collider collision)
    {
        if (collision.name != "ItemSprite") return;
        collision.GetComponent<MineDragItem>().isOnMineItem = false;

        Switch(false);

        if (collision.tag == "MineHammer")
            MineWindow.Instance.SwithHammer(this, false);
        else if (collision.tag == "MineDynamite")
            MineWindow.Instance.SwitchDynamite(this, false);
        else MineWindow.Instance.SwitchMercury(this, false);
    }

    #region Initialization
    public void Initialization(MineItemValue value, JsonData data)
    {
        _data = data;
        mineItemValue = value;
        // The type string is parsed as an int into the enum. A Treasure with capacity 1 is treated
        // as an already exposed silver chest.
        myTileType = (MineTileType)int.Parse(value.type);
        if(myTileType == MineTileType.Treasure && mineItemValue.capacity == 1)
        {
            myTileType = MineTileType.SilverTreasure;
        }
        
        LoadSprite(value.index, value);

        // Stores this tile's index in the saves and clears isBackChangedOnce, so the block below
        // will move the background for this tile.
        if (value.isTreasureLastBottom)
        {
            EventsManager.Instance.mineSaves.treasureLastIndexBottom = value.index;
            value.isTreasureLastBottom = true;
            MineWindow.Instance.isBackChangedOnce = false;
        }

        // Places the treasure background 400 units above this tile, then clears the saved index to
        // -1 and sets isBackChangedOnce, so later tiles do not move it again.
        if(EventsManager.Instance.mineSaves.treasureLastIndexBottom == value.index && !MineWindow.Instance.isBackChangedOnce)
        {
            MineWindow.Instance.treasureBackground.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + 400f);
            MineWindow.Instance.isTreasurePosChanged = false;
            EventsManager.Instance.mineSaves.treasureLastIndexBottom = -1;
            MineWindow.Instance.isBackChangedOnce = true;
        }
    }

    private void LoadSprite(int index, MineItemValue value)
    {
        var borderPath = string.Empty;

        // Folds the index into 0..63 for non-negative input before it indexes the loaded sprite
        // array. Example: 130 becomes 66, then 2.
        var index2 = index;
        while (index2 > 63) index2 -= 64;

        switch (int.Parse(value.type))
        {
            // Type 0 is empty: it has no sprite and no border sheet.
            case 0:
                sprite.sprite2D = null;
                return;
            case 1:
                borderPath = "496_2";
                break;
            case 2:
                // A rock of type 2 with one hit left shows the cracked overlay.
                if (mineItemValue.capacity == 1)
                    additionalSprite.sprite2D = brokenSprite;
                borderPath = "496_1";
                break;
            case 3:
                if (value.capacity == 1) //закрытый обычный сундук
                {
                    sprite.sprite2D = null;
                    chestCloseSprite.sprite2D = Resources.Load<Sprite>(path + "Chests_80x80/Close_slvChest");
                    chestCloseSprite.height = 70;
                    return;
                }
                else
                {
                    // Treasure with more than one hit left shows as rock with a treasure overlay.
                    additionalSprite.sprite2D = treasureSprite;
                    borderPath = "496_2";
                }
                break;
            case 4:
                borderPath = "496_3";
                break;
        }

        // Types 5 to 7 show the chest animation sprite at 100x100 instead of a sheet frame.
        if (int.Parse(value.type) > 4 && int.Parse(value.type) < 8)
        {
            Sprite sprite0 = null;
            sprite0 = Resources.Load<Sprite>(path + "Chests_80x80/CHEST_ANIMA");
            chestCloseSprite.sprite2D = sprite0;
            chestCloseSprite.GetComponent<UI2DSprite>().width = 100;
            chestCloseSprite.GetComponent<UI2DSprite>().height = 100;
            sprite.sprite2D = null;
        }
        else
        {
            // Types above 7 leave borderPath empty, so the main sprite ends up null.
            var sprs = borderPath.Equals(string.Empty) ? null : Resources.LoadAll<Sprite>(path + borderPath);
            sprite.sprite2D = sprs == null ? null : sprs[index2];
        }
    }
    #endregion
    #region UpdateBorder
    /// <summary>
    /// An Empty or SideNothing neighbour unfogs this tile and enables its collider. Silver and gold
    /// treasure, TopNothing and SideNothing neighbours are matched as Empty. The first list entry
    /// matching both types supplies the sprite: dark for side 2, light otherwise. If nothing
    /// matches, that border is cleared.
    /// </summary>
    public void UpdateBorder(MineTileType neighbourType, List<MineBordersSprites> mineBordersSprites, byte borderSide)
    {
        if (neighbourType == MineTileType.Empty || neighbourType == MineTileType.SideNothing)
        {
            GetComponent<BoxCollider>().enabled = true;
            fogGO.SetActive(false);
            MineWindow.Instance.UpdateFogNeighbours(this);
        }

        var nT = neighbourType;
        if (neighbourType == MineTileType.SilverTreasure || neighbourType == MineTileType.GoldTreasure || neighbourType == MineTileType.GoldTreasure1 || neighbourType == MineTileType.GoldTreasure2 || neighbourType == MineTileType.TopNothing || neighbourType == MineTileType.SideNothing) nT = MineTileType.Empty;

        foreach(var item in mineBordersSprites)
        {
            if(item.tileType == myTileType && item.neighbourType == nT)
            {
                if (borderSide != 2)
                    spriteBorders[borderSide].sprite2D = item.light;
                else spriteBorders[borderSide].sprite2D = item.dark;
                return;
            }
        }

        spriteBorders[borderSide].sprite2D = null;
    }
    /// <summary>
    /// Fog edges only change while this tile is fogged. An edge shows only toward a neighbour that
    /// is not fogged.
    /// </summary>
    public void UpdateFogBorder(bool isNeighbourFog, byte borderSide)
    {
        if (fogGO.activeSelf)
            spriteFogBorders[borderSide].SetActive(!isNeighbourFog);
    }
    #endregion

    #region Kick 
    /// <summary>
    /// Tints the tile red on any physics collision.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        sprite.color = Color.red;
    }

    /// <summary>
    /// Clears borders and fog, marks the tile Empty, then tells MineWindow to refresh neighbours
    /// and check for a new floor. The type is already Empty when UpdateNeighbours runs.
    /// </summary>
    private void DestroyItem()
    {
        foreach (var aa in spriteBorders)
            aa.sprite2D = null;
        fogGO.SetActive(false);
        MineWindow.Instance.UpdateFogNeighbours(this);

        mineItemValue.type = "0";
        sprite.sprite2D = null;
        myTileType = MineTileType.Empty;

        MineWindow.Instance.UpdateNeighbours(this);
        MineWindow.Instance.CheckNewFloor();
    }

    /// <summary>
    /// A click passes isClick: no material is spent and capacity is not lowered by the generic
    /// path, so clicks mainly open chests.
    /// </summary>
    public void OnMineItemClick()
    {
        Kick(false, true);
    }
    public void Kick(bool isShakalakaBoom = false, bool isClick = false)
    {
        // Gold chests open only at capacity 1 and only from a click or a shakalaka boom. Tool hits
        // on them fall through to the generic path below.
        if (myTileType == MineTileType.GoldTreasure || myTileType == MineTileType.GoldTreasure1 || myTileType == MineTileType.GoldTreasure2)
        {
            if (mineItemValue.capacity == 1)
            {
                if (isShakalakaBoom || isClick)
                {
                    chestCloseSprite.sprite2D = null;
                    chestOpenSprite.sprite2D = Resources.Load<Sprite>(path + "Chests_80x80/" + "chest");
                    chestOpenCapSprite.sprite2D = Resources.Load<Sprite>(path + "Chests_80x80/" + "chest_00016");
                    chestOpenCapSprite.transform.localScale = new Vector3(1.7f, 1.7f, 1);
                    chestOpenCapSprite.transform.localPosition = new Vector3(-0.7f, 16.5f);

                    // Loot comes from the "treasure" field of the JSON given to Initialization. It
                    // is copied into a new dictionary before floor bonuses are added. The floor
                    // bounds are exclusive; for example, 26 to 34 qualify for the first bonus.
                    var treasureData = _data["treasure"].ToString();
                    var loot = new Dictionary<int, int>(Treasures.instance.Generate(treasureData));
                    if (myTileType == MineTileType.GoldTreasure)
                    {
                        if (MineWindow.Instance.GetFloor() > 25 && MineWindow.Instance.GetFloor() < 35)
                        {
                            // Any generated amount of this item is replaced by a fixed amount of
                            // 10.
                            if(loot.ContainsKey(3362))
                            {
                                loot.Remove(3362);
                            }
                            loot.Add(3362, 10);
                        }
                        else if (MineWindow.Instance.GetFloor() > 138 && MineWindow.Instance.GetFloor() < 148)
                        {
                            loot.Add(3360, 1);
                        }
                    }
                    if (myTileType == MineTileType.GoldTreasure1 && (MineWindow.Instance.GetFloor() > 81 && MineWindow.Instance.GetFloor() < 91))
                    {
                        loot.Add(3359, 1);
                    }
                    if (myTileType == MineTileType.GoldTreasure2 && (MineWindow.Instance.GetFloor() > 195 && MineWindow.Instance.GetFloor() < 205))
                    {
                        loot.Add(3361, 1);
                    }
                    chestOpenSprite.GetComponent<UI2DSprite>().width = 100;
                    chestOpenSprite.GetComponent<UI2DSprite>().height = 100;
                    // Capacity drops to 0. DestroyWithDelay then runs with its 1 s default,
                    // letting the open chest fade.
                    mineItemValue.capacity--;

					QuestManager.instance.CheckAction("mine", "box", "3376", 1);
					Stock.instance.AddAll(loot);
					var uiTreasure = UITreasure.CreateSpawner(transform.position);
					uiTreasure.GenerateTreasure<UIDropItem>(loot);
                    StartCoroutine(DestroyWithDelay());
                    return;
                }
            }
        }
        // A hidden treasure (capacity 2) hit by a tool or boom turns into a closed silver chest.
        // Capacity stays 2 here, so the generic path below still runs. Example: a hammer hit
        // converts the tile, then takes one material and lowers capacity to 1, leaving a closed
        // chest ready to open.
        if(myTileType == MineTileType.Treasure && mineItemValue.capacity == 2 && !isClick)
        {
            if (!isShakalakaBoom)
            {
                var materialSid = 3356;
                var haveCount = Stock.instance.GetMaterialCount(materialSid);
                if (haveCount == 0)
                {
                    MineWindow.Instance.CloseWindow(false);
                    WindowManager.instance.helper.OpenPurchaseWindow(materialSid, WindowPriority.OverOtherWindows);
                }
                else
                    QuestManager.instance.CheckAction("mine", "use", materialSid.ToString(), 1);
                // Without the material the tile is not converted. The material is only checked
                // here; it is taken further down.
                if (haveCount <= 0) return;
            }
            myTileType = MineTileType.SilverTreasure;
            sprite.sprite2D = null;
            chestCloseSprite.sprite2D = Resources.Load<Sprite>(path + "Chests_80x80/Close_slvChest");
            chestCloseSprite.height = 70;
            MineWindow.Instance.UpdateNeighbours(this);
            foreach (var aa in spriteBorders)
                aa.sprite2D = null;
        }
        // A silver chest with one hit left opens on any kick, click included, grants loot and is
        // removed after the default delay.
        if (myTileType == MineTileType.SilverTreasure && mineItemValue.capacity == 1)
        {
            chestCloseSprite.sprite2D = null;
            chestOpenSprite.sprite2D = Resources.Load<Sprite>(path + "Chests_80x80/" + "Open_slvChest_main");
            chestOpenCapSprite.sprite2D = Resources.Load<Sprite>(path + "Chests_80x80/" + "Open_slvChest_cup");
            chestOpenSprite.height = 70;
            chestOpenCapSprite.depth = 21;
            mineItemValue.capacity--;
            var treasureData = _data["treasure"].ToString();
            var loot = new Dictionary<int, int>(Treasures.instance.Generate(treasureData));
            Stock.instance.AddAll(loot);
            var uiTreasure = UITreasure.CreateSpawner(transform.position);
            uiTreasure.GenerateTreasure<UIDropItem>(loot);
            StartCoroutine(DestroyWithDelay());
            return;
        }

        // Capacity 0 or 9 ends the kick with no effect.
        if (mineItemValue.capacity == 0 || mineItemValue.capacity == 9)
            return;

        // A tool hit costs one unit of material 3356. With none in stock, the mine window closes
        // and the purchase window opens. After Take, the selected item's counter is refreshed from
        // stock.
        if (!isShakalakaBoom && !isClick)
        {
			var materialSid = 3356;
			var haveCount = Stock.instance.GetMaterialCount(materialSid);
			if (haveCount == 0)
			{
				MineWindow.Instance.CloseWindow(false);
				WindowManager.instance.helper.OpenPurchaseWindow(materialSid, WindowPriority.OverOtherWindows);
			}
			else 
				QuestManager.instance.CheckAction("mine", "use", materialSid.ToString(), 1);

			if (haveCount <= 0)	return;
			
			Stock.instance.Take(materialSid, 1);
            MineWindow.Instance.selectedItem.Count = Stock.instance.GetMaterialCount(materialSid);
        }
        else if (!isClick)
        {
            GetComponent<BoxCollider>().enabled = true;
            fogGO.SetActive(false);
            MineWindow.Instance.UpdateFogNeighbours(this);
        }
        if (!isClick)
        {
            mineItemValue.capacity--;
        }

        // Type 2 shows the cracked overlay at one hit left; type 3 drops its treasure overlay.
        if (mineItemValue.capacity == 1 && mineItemValue.type == "2")
            additionalSprite.sprite2D = brokenSprite;

        if (mineItemValue.capacity == 1 && mineItemValue.type == "3")
            additionalSprite.sprite2D = null;

        // At capacity 0 the break particle plays and the tile is removed after 0.1 s. Otherwise
        // the kick particle plays and is hidden after 0.3 s.
        if (mineItemValue.capacity == 0)
        {
            brakeParticle.gameObject.SetActive(true);
            brakeParticle.Play();
            StartCoroutine(DestroyWithDelay(0.1f));
        }
        else
        {
            kickParticle.gameObject.SetActive(true);
            kickParticle.Play();
            StartCoroutine(KickSetActiveFalse());
        }
    }

    private IEnumerator KickSetActiveFalse()
    {
        yield return new WaitForSeconds(0.3f);
        kickParticle.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        if (isChestDestroyed)
            StartCoroutine(DestroyWithDelay(0.1f));
    }

    /// <summary>
    /// Marks the tile Empty at once and disables its collider, so no further hits or triggers
    /// register during the delay. An open chest then fades in 20 steps of delay/20, lowering alpha
    /// by 0.05 each step; 20 × 0.05 takes full alpha to 0. With delay 1 the whole removal lasts
    /// about 2 s. The collider is re-enabled before DestroyItem.
    /// </summary>
    IEnumerator DestroyWithDelay(float delay = 1f)
    {
        mineItemValue.type = "0";
        myTileType = MineTileType.Empty;
        var collider = GetComponent<BoxCollider>();
        collider.enabled = false;

        if (chestOpenSprite.sprite2D != null) isChestDestroyed = true;
        yield return new WaitForSeconds(delay);

        if (chestOpenSprite.sprite2D != null)
            for (int i = 0; i < 20; i++)
            {
                yield return new WaitForSeconds(delay / 20f);
                chestOpenSprite.color = new Color(1, 1, 1, chestOpenSprite.color.a - 0.05f);
                chestOpenCapSprite.color = new Color(1, 1, 1, chestOpenCapSprite.color.a - 0.05f);
            }
        additionalSprite.sprite2D = null;
        collider.enabled = true;
        DestroyItem();
    }
    #endregion
}
