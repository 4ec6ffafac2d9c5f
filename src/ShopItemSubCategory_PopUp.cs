/*
 * Lets each sub-category button report back to this pop-up, which then asks the shop window to
 * show that sub-category for its item type.
 */
using UnityEngine;

public class ShopItemSubCategory_PopUp : MonoBehaviour
    {
        public ChooseSubCategoryItemButton[] ChooseButtons;
        public ShopItemType ItemType;

        public ShopWindowNew ShopWindow
        {
            get
            {
                // Looked up from WindowManager on every access instead of being cached.
                return WindowManager.instance.GetWindow<ShopWindowNew>();
            }
        }

        protected void Start()
        {
            foreach (ChooseSubCategoryItemButton button in this.ChooseButtons)
                button.SetParentPopUp(this);
        }

        public void OnChooseItemSubCategory(ShopSubCategory category)
        {
            this.ShopWindow.OnShowItemSubCategoryGrid(category, this.ItemType);
        }
    }
