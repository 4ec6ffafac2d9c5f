/*
 * Sub-category button that plays a click sound and reports its ShopSubCategory to the popup set by
 * SetParentPopUp, which has to be called before any click.
 */
using UnityEngine;

public class ChooseSubCategoryItemButton : MonoBehaviour
{
	public ShopSubCategory shopSubCategory;

	private ShopItemSubCategory_PopUp _subCategoryPopUp;

    void OnClick()
    {
		SoundManager.Instance.PlaySingle("Click");
		_subCategoryPopUp.OnChooseItemSubCategory( shopSubCategory );
    }

    public void SetParentPopUp(ShopItemSubCategory_PopUp popUp)
    {
        _subCategoryPopUp = popUp;
    }
}
