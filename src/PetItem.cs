/*
 * Displays one material offered to a pet: its sprite, title and "+N%" bonus, with a take button or
 * a search button. Initialization must run first, because it stores the material id and bonus that
 * TakeItem and the tooltip read. It reads the open PetFoodWindow's targetDictionary, where 1 marks
 * a material already given. TakeItem spends one unit from Stock, writes 1 into that dictionary,
 * adds the bonus to the window and reports a quest action. When no entry is left at 0, it hands
 * the window's tempHash to ChangeState.
 */
using System.Collections.Generic;
using UnityEngine;

public class PetItem : MonoBehaviour
{
    [SerializeField]
    private UI2DSprite sprite;

    [SerializeField]
    private UILabel label;

    [SerializeField]
    private UILabel percentLabel;

    [SerializeField]
    private UIButton takeButton;

    [SerializeField]
    private UIButton searchButton;

    [SerializeField]
    private UISprite icon;

    [SerializeField]
    private UISprite back;

    [SerializeField]
    private UISprite mark;

    private int percent;

    private int sid;

    /// <summary>
    /// The pair's key is the material id and its value is the percent bonus; s equal to "1" selects
    /// the food label and icon, and any other value selects the happiness ones.
    /// </summary>
    public void Initialization(KeyValuePair<int, int> material, string s)
    {
        this.percent = material.Value;
        this.sid = material.Key;
        searchButton.GetComponentInChildren<UILabel>().text = Lang.localeDictionary["flash:1407231372860"];
        if (s == "1")
        {
            takeButton.GetComponentInChildren<UILabel>().text = Lang.localeDictionary["flash:1532526967323"];
            icon.spriteName = "iconfood";
        }
        else
        {
            takeButton.GetComponentInChildren<UILabel>().text = Lang.localeDictionary["flash:1532527002851"];
            icon.spriteName = "iconhappy";
        }
        // The sprite keeps its native size unless a side exceeds 100, in which case the longer
        // side becomes 100 and the other keeps the ratio. For example, 200x50 becomes 100x25,
        // while 80x60 is left as it is.
        Sprite sprite = SpriteManager.instance.GetSprite(this.sid.ToString());
        this.sprite.width = (int)sprite.rect.width;
        this.sprite.height = (int)sprite.rect.height;
        if (sprite.rect.width > 100f || sprite.rect.height > 100f)
        {
            if (sprite.rect.width > sprite.rect.height)
            {
                this.sprite.width = 100;
                this.sprite.height = (int)(100f / sprite.rect.width * sprite.rect.height);
            }
            else
            {
                this.sprite.height = 100;
                this.sprite.width = (int)(100f / sprite.rect.height * sprite.rect.width);
            }
        }
        this.sprite.sprite2D = sprite;
        this.label.text = GameData.instance.jsonData["storage"][this.sid.ToString()]["title"].ToString();
        this.percentLabel.text = "+" + this.percent.ToString() + "%";
        // A value of 1 means this material was already handed over, so the row is dimmed and
        // marked and cannot be taken again; otherwise, with none in stock, the search button
        // replaces the take button.
        if (WindowManager.instance.GetWindow<PetFoodWindow>().targetDictionary[this.sid] == 1)
        {
            back.color = new Color(1f, 1f, 1f, 0.62f);
            takeButton.gameObject.SetActive(false);
            mark.enabled = true;
        }
        else if (!Stock.instance.CheckMaterial(this.sid))
        {
            takeButton.gameObject.SetActive(false);
            searchButton.gameObject.SetActive(true);
        }
    }


    public void TakeItem()
    {
        // Without stock the click does nothing, so the row stays unchanged.
        if (Stock.instance.CheckMaterial(this.sid))
        {
            PetFoodWindow window = WindowManager.instance.GetWindow<PetFoodWindow>();
            back.color = new Color(1f, 1f, 1f, 0.62f);
            mark.enabled = true;
            takeButton.gameObject.SetActive(false);
            Stock.instance.Take(this.sid, 1, null);
            UITreasure uITreasure = UITreasure.CreateSpawner(this.sprite.transform.position);
            uITreasure.GenerateTreasure<UIDropItem>(new Dictionary<int, int>
            {
                {
                    this.sid,
                    1
                }
            });
            window.ChangePercent(this.percent);
            // Marking the entry before the ContainsValue check lets the last material taken
            // complete the set in the same click.
            window.targetDictionary[this.sid] = 1;
            // The quest action is "feed" when the window's type is "1" and "give" otherwise,
            // matching the label choice in Initialization.
            QuestManager.instance.CheckAction("pet", (window.tempHash["type"].ToString() == "1") ? "feed" : "give", this.sid.ToString(), 1);
            if (!window.targetDictionary.ContainsValue(0))
            {
                window.ChangeState(window.tempHash);
            }
        }
    }

    public void SearchMaterial()
    {
        SoundManager.Instance.PlaySingle("Click");
        PrefabsManager.instance.canLoadPrefab = true;
        Helper.ItemDoubleHelp(this.sid.ToString());
    }

    /// <summary>
    /// Currency and non-currency ids open the tooltip with different flags; non-currency ones also
    /// pass order 36.
    /// </summary>
    private void OnPress(bool isDown)
    {
        if (isDown)
        {
            ToolTipManager.instance.showTime = 60f;
            if (Stock.IsCurrency(this.sid))
            {
                ToolTipManager.instance.ShowToolTipBySidAuto(base.transform.gameObject, this.sprite.gameObject, this.sid.ToString(), Vector2.one, new Vector2(0f, 50f), false, -1, false);
            }
            else
            {
                ToolTipManager.instance.ShowToolTipBySidAuto(base.transform.gameObject, this.sprite.gameObject, this.sid.ToString(), Vector2.one, new Vector2(0f, 50f), true, 36, true);
            }
        }
    }
}
