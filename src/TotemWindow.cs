/*
 * Shows which of twelve amulet pieces the player owns. Awake loads every totem sprite into
 * dictSprites and fills the locked-piece images. Each time the object is enabled, Initialization
 * checks each sid in amuletParts against the stock. For an owned piece it swaps in the sprite
 * named by its "view" field and hides that slot's locked image, then it shows the owned count out
 * of 12.
 */
using System.Text;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class TotemWindow : Window
{
    /// <summary>
    /// Prefix of the locked-piece sprite names; slot i uses this name followed by i + 1.
    /// </summary>
    private const string lockedTotemName = "AmuletPiece";
    [SerializeField]
    private GameObject InformationWindow;

    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel informationLabel;
    [SerializeField]
    private UILabel countLabel;
    [SerializeField]
    private UILabel acceptanceButtonLabel;

    [SerializeField]
    private UI2DSprite[] totemLockedParts;
    [SerializeField]
    private UI2DSprite[] totemParts;

    private const int maxValue = 12;
    private LitJson.JsonData storage;
    /// <summary>
    /// Maps a slot index to the item sid checked in the stock.
    /// </summary>
    private Dictionary<int, int> amuletParts = new Dictionary<int, int>() {
            {0, 821},
            {1, 822},
            {2, 823},
            {3, 824},
            {4, 825},
            {5, 826},
            {6, 827},
            {7, 828},
            {8, 829},
            {9, 830},
            {10, 831},
            {11, 832}
        };

    public Dictionary<string, Sprite> dictSprites = new Dictionary<string, Sprite>();

    private void Awake()
    {
        LoadSprites();
    }

    private void OnEnable()
    {
        Initialization();
    }

    private void LoadSprites()
    {
        Sprite[] loadedSprites = Resources.LoadAll<Sprite>("BigSprites/Totem/Totem");
        // Dictionary.Add throws if two loaded sprites share a name.
        foreach (Sprite sprite in loadedSprites)
            dictSprites.Add(sprite.name, sprite);
        LoadCorrectSprite(lockedTotemName, true);
    }

    /// <summary>
    /// In locked mode, gives totemLockedParts[i] the sprite named prefix plus (i + 1) where such a
    /// sprite exists. Otherwise it puts the named sprite into totemParts at the given slot and
    /// hides that slot's locked image, and does nothing if the name is not loaded.
    /// </summary>
    private void LoadCorrectSprite(string spriteName,bool loadLockedPieces, int spritePositionInArray = 0)
    {
        int i = 0;
        StringBuilder stringBuilder = new StringBuilder();

        if (loadLockedPieces)
        {
            foreach (UI2DSprite sprite in totemLockedParts)
            {
                stringBuilder.Length = 0;
                stringBuilder.Capacity = 0;
                stringBuilder.Append(spriteName + (i+1).ToString());
                if (dictSprites.ContainsKey(stringBuilder.ToString()))
                {
                    totemLockedParts[i].sprite2D = dictSprites[stringBuilder.ToString()];
                }
                i++;
            }
        }
        else if (!loadLockedPieces && dictSprites.ContainsKey(spriteName))
        {
            totemParts[spritePositionInArray].sprite2D = dictSprites[spriteName];
            NGUITools.SetActive(totemLockedParts[spritePositionInArray].gameObject, false);
        }
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
    }

    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        base.OpenWindow(id, contentParams);
    }

    public void CloseInformationWindow()
    {
        SoundManager.Instance.PlaySingle("Click");
        NGUITools.SetActive(InformationWindow, false);
    }

    public void OpenInformationWindow()
    {
        SoundManager.Instance.PlaySingle("Click");
        NGUITools.SetActive(InformationWindow, true);
    }

    /// <summary>
    /// storage is read once and then cached. Slots are never set back to locked here, so a slot
    /// shown once stays shown while the object exists.
    /// </summary>
    protected override void Initialization()
    {
        if (storage == null)
        {
            storage = GameData.instance.jsonData["storage"];
        }

        int currentValue = 0;
        foreach (KeyValuePair<int, int> pair in amuletParts)
        {
            if (Stock.instance.CheckMaterial(pair.Value))
            {
                string intKey = storage[pair.Value.ToString()]["view"].ToString();
                LoadCorrectSprite(intKey, false, pair.Key);
                currentValue++;
            }
        }
        // For example, 5 owned pieces show "5/12".
        countLabel.text = currentValue + "/" + maxValue.ToString();
        SetLocales();
    }

    private void SetLocales()
    {
        titleLabel.text = Lang.localeDictionary["flash:1382952379704"];
        informationLabel.text = Lang.localeDictionary["flash:1434374975076"];
        acceptanceButtonLabel.text = Lang.localeDictionary["flash:1382952380298"];
    }
}
