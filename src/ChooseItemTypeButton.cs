/*
 * Drives one shop category tab. InitButton stores the item type and sub-category popup and sets
 * the icon from ShopWindowNew.IconsSpriteNames. A click forwards the type to the shop window.
 * MakeActive and MakeUnactive switch the background sprite, its depth, the icon's "Active" suffix
 * and a position offset between the active and inactive looks.
 */
using UnityEngine;

public class ChooseItemTypeButton : MonoBehaviour
{
	public UISprite BackgroundSprite;
	public UISprite IconSprite;
	public int BackgroundSpriteDepth_Active = 30;
	public int BackgroundSpriteDepth_Inactive = 15;
	public string BackgroundSpriteActiveName = "ActiveTab";
	public string BackgroundSpriteInactiveName = "Tab";
    public Vector3 ActivePositionOffset = new Vector3(0, 4, 0);

	private const string IconActiveSpriteName = "Active";

	private ShopItemType _shopItemType;

	public ShopItemType ShopItemType
	{
		get
		{
			return _shopItemType;
		}
	}

	public ShopWindowNew ShopWindow
	{
		get
		{
			// The window is looked up again on every access; nothing is cached.
			return WindowManager.instance.GetWindow<ShopWindowNew>();
		}
	}

	private ShopItemSubCategory_PopUp _subCategoryPopUp;

	public ShopItemSubCategory_PopUp SubCategoryPopUp
	{
		get
		{
			return _subCategoryPopUp;
		}
	}

	public void Awake()
	{
	}

	public void InitButton(ShopItemType itemType, ShopItemSubCategory_PopUp subCategoryPopUp)
	{
		string iconSpriteName = string.Empty;
		// When the type has no entry, TryGetValue sets the name to null.
		ShopWindowNew.IconsSpriteNames.TryGetValue(itemType, out iconSpriteName);
		IconSprite.spriteName = iconSpriteName;
		IconSprite.MakePixelPerfect();

		_shopItemType = itemType;

		_subCategoryPopUp = subCategoryPopUp;
	}

	/// <summary>
	/// Only activation plays the click sound; deactivation is silent.
	/// </summary>
	public void MakeActive()
	{
		SoundManager.Instance.PlaySingle("Click");
		SetSpriteActive();
	}

	public void MakeUnactive()
	{
		SetSpriteInactive();
	}
    
	public void OnClick()
	{
		this.ShopWindow.OnChooseItemCategory(this.ShopItemType);
	}

	public void SetSpriteActive()
	{
        BackgroundSprite.spriteName = BackgroundSpriteActiveName;
        BackgroundSprite.depth = BackgroundSpriteDepth_Active;
        BackgroundSprite.MakePixelPerfect();

		string iconSpriteName = string.Empty;
		ShopWindowNew.IconsSpriteNames.TryGetValue(this.ShopItemType, out iconSpriteName);
		// The active icon name is the base name plus the "Active" suffix.
		IconSprite.spriteName = iconSpriteName + IconActiveSpriteName;
        IconSprite.MakePixelPerfect();
    
        // Each call shifts the background by the offset, so active and inactive calls must
        // alternate; two activations in a row add the offset twice.
        BackgroundSprite.transform.localPosition += ActivePositionOffset;
	}
    
	public void SetSpriteInactive()
	{
        BackgroundSprite.spriteName = BackgroundSpriteInactiveName;
        BackgroundSprite.depth = BackgroundSpriteDepth_Inactive;
        BackgroundSprite.MakePixelPerfect();

        // Removes every "Active" substring from the current name to get back the base icon.
        IconSprite.spriteName = IconSprite.spriteName.Replace(IconActiveSpriteName, string.Empty);
        IconSprite.MakePixelPerfect();

        BackgroundSprite.transform.localPosition -= ActivePositionOffset;
	}
}
