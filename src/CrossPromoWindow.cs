/*
 * Shows a reward window for a LinkGiftModel, with one row per linked action. The row for the
 * action just made glows, and finished actions are marked complete. OpenWindow reads the model and
 * action id, fills the sprites, rows and labels, and pops the window in. GetReward spawns that
 * action's reward and closes the window, and CloseWindow unloads the two sprites loaded from
 * Resources.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CrossPromoWindow : Window
{
    [SerializeField]
    private GameObject[] rewardsSwitching;
    [SerializeField]
    private UI2DSprite personageSprite;
    [SerializeField]
    private UI2DSprite backgroundWindowSprite;
    [SerializeField]
    private UILabel descriptionLabel;
    [SerializeField]
    private UILabel takeRewardLabel;
    [SerializeField]
    private UILabel okButtonLabel;
    [SerializeField]
    private UILabel fbItemDescriptionLabel;
    [SerializeField]
    private AbstractLinkCrossPromoItem[] items;

    private LinkGiftModel _model;
    private Sprite _girlSprite;
    private Sprite _backSprite;
    private int _makedActionId;
    private int pickedLine;

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id, null);

        // A missing model closes the window at once. A missing actionID falls back to 0, and a
        // present one is parsed from its string form.
        _model = contentParams.Contains("linkGiftModel") ? contentParams["linkGiftModel"] as LinkGiftModel : null;
        _makedActionId = contentParams.Contains("actionID") ? int.Parse(contentParams["actionID"].ToString()) : 0;

        if (_model == null)
        {
            CloseWindow();
            return;
        }
        Initialization();

        iTween.ScaleFrom(base.gameObject, iTween.Hash(
             "scale", Vector3.zero,
             "time", 0.5f
             ));
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        // Sprite references are cleared before UnloadAsset, so the widgets stop pointing at
        // unloaded sprites. The scale is reset in case the window closes during the pop-in tween.
        personageSprite.sprite2D = null;
        backgroundWindowSprite.sprite2D = null;
        Resources.UnloadAsset(_girlSprite);
        Resources.UnloadAsset(_backSprite);

        if (transform.localScale.x < 1f)
        {
            transform.localScale = Vector3.one;
        }

        base.CloseWindow(CascadeClose);
    }

    protected override void Initialization()
    {
        ShowSprites();
        UpdateWindow();
        UpdateLabels();
    }

    private void UpdateLabels() 
    {
        descriptionLabel.text = Lang.localeDictionary["flash:1489592464296"];
        takeRewardLabel.text = Lang.localeDictionary["flash:1489592023039"];
        okButtonLabel.text = Lang.localeDictionary["flash:1382952380298"];
    }

    private void ShowSprites()
    {
        _girlSprite = Resources.Load<Sprite>("BigSprites/CrossPromotion/AwardChar");
        _backSprite = Resources.Load<Sprite>("BigSprites/CrossPromotion/AwardBack");

        personageSprite.sprite2D = _girlSprite;
        backgroundWindowSprite.sprite2D = _backSprite;

        personageSprite.MakePixelPerfect();
        backgroundWindowSprite.MakePixelPerfect();
    }

    private void UpdateWindow() 
    {
        // Rows are filled in the order GetAllData returns entries, so items needs at least as many
        // rows as the model has entries.
        pickedLine = 0;

        foreach (var link in _model.GetAllData()) 
        {
            var lineModel = new LinkCrossPromoItemData()
            {
                rewardNameAndCount = link.Value.GetReward(),
                taskCount = link.Value.GetCount().ToString()
            };

            items[pickedLine].Initialize(lineModel);

            if (link.Key == _makedActionId)
            {
                items[pickedLine].MakeGlow();
            }
            else 
            {
                items[pickedLine].StopGlow();    
            }

            if (_model.IsActionComplete(link.Key)) 
            {
                items[pickedLine].MakeComplete();    
            }
            pickedLine++;
        }
    }

    public void GetReward() 
    {
        var reward = UITreasure.CreateSpawner(transform.position);
        // The reward belongs to the action id passed on opening, and it spawns at the window's
        // position.
        reward.GenerateTreasure<UIDropItem>(_model.GetReward(_makedActionId));
        CloseWindow();
    }

    private static void SetDoubleLabelLocale(UILabel[] labels, string localeName, LinkRewardType type)
    {
        // Splits the localized text at the first space: the first word goes to the first label,
        // and the rest, formatted with the reward type's number, goes to the last. With no space,
        // both labels get the whole text, since IndexOf returns -1 and Remove(0, 0) changes
        // nothing.
        var locale = Lang.localeDictionary[localeName];
        var first = locale.Split(' ').First();
        var second = locale.Remove(0, locale.IndexOf(' ') + 1);
        second = Locale.__e(second, ((int)type).ToString());
        labels.First().text = first;
        labels.Last().text = second;
    }
}
