using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Создает кнопки необходимые в магазине для переключения между категориями
/// </summary>
[RequireComponent(typeof(UIGrid))]
public class ItemTypeButtonsContainer : MonoBehaviour
{
    //ChooseItemTypeButton префаб на основе которого создаются кнопки
    public ChooseItemTypeButton ButtonTemplate;

    private UIGrid _uiGrid;

    private readonly List<ChooseItemTypeButton> _buttonsList = new List<ChooseItemTypeButton>();


    #region Properties

    public UIGrid UIGrid { get { return _uiGrid ?? (_uiGrid = GetComponent<UIGrid>()); } }

    #endregion Properties

    public void CreateItemTypesButtons(Dictionary<ShopItemType, List<KeyValuePair<int, int>>> itemsList, List<ShopItemSubCategory_PopUp> subCategoryPopUps)
    {
        foreach (var keyValue in itemsList)
        {
            if (keyValue.Value.Count == 0)
            {
                Debug.LogError("ShopItemType " + keyValue.Key + " is empty");
                continue;
            }
            //создается кнопка с итемом категории магазина
            CreateButton(keyValue.Key, subCategoryPopUps.FirstOrDefault(obj=> obj.ItemType == keyValue.Key));
        }
        //все кнопки в UIGrid выстраиваются в порядке очереди
        SortButtonsByShopItemType();
    }
    //Кнопки создаются на основе префаба ButtonTemplate
    private void CreateButton(ShopItemType itemType, ShopItemSubCategory_PopUp subCategoryPopUp)
    {
        var newButton = Instantiate(ButtonTemplate.gameObject);
        newButton.transform.parent = transform;
        newButton.transform.localScale = ButtonTemplate.transform.localScale;
        ChooseItemTypeButton chooseItemTypeButton = newButton.GetComponent<ChooseItemTypeButton>();
        chooseItemTypeButton.InitButton(itemType, subCategoryPopUp);

        _buttonsList.Add(chooseItemTypeButton);
    }

    public ChooseItemTypeButton GetButton(ShopItemType itemType)
    {
        return _buttonsList.FirstOrDefault(obj => obj.ShopItemType.Equals(itemType));
    }

    //возвращает кнопку с первой категорией
    public ChooseItemTypeButton GetFirstButton()
    {
        return _buttonsList.FirstOrDefault();
    }

    //метод сортирует кнопки магазина по предвиденому заранее порядку на основе Dictionary<ShopItemType, int>
    //вместо меняния позиции кнопки используется SetSiblingIndex()
    private void SortButtonsByShopItemType()
    {
        ChooseItemTypeButton temp;
        var typesDictionary = ShopWindowNew.ButtonTypesOrder;

        for (int i = 0; i < _buttonsList.Count; i++)
        {

            for (int j = _buttonsList.Count - 1; j > i; j--)
            {
                int price1;
                typesDictionary.TryGetValue(_buttonsList[j].ShopItemType, out price1);
                int price2;
                typesDictionary.TryGetValue(_buttonsList[j - 1].ShopItemType, out price2);

                if (price1 < price2)
                {
                    temp = _buttonsList[j];
                    _buttonsList[j] = _buttonsList[j - 1];
                    _buttonsList[j - 1] = temp;
                }
            }
        }
        for (int i = 0; i < _buttonsList.Count; i++)
        {
            _buttonsList[i].transform.SetSiblingIndex(i);
        }
    }
}
