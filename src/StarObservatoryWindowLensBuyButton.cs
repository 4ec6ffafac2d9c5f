/*
 * Sells the lens item named in searchDTO.GamePrice at a cost read from the GameData storage price
 * table, and keeps a stock counter current through Stock.OnStockUpdate. Only the first GamePrice
 * entry is used, both for what is bought and for which price table is read. Initialize adds the
 * stock handler and UnsubscribeOnStockUpdate removes it.
 */
using System.Linq;
using UnityEngine;

public class StarObservatoryWindowLensBuyButton : MonoBehaviour
{
    [SerializeField]
    private UILabel price;
    [SerializeField]
    private UILabel amountOnStock;

    private SearchDTO searchDTO;
    private int sidPrice;
    private int countPrice;

    public void Initialize(SearchDTO searchDTO)
    {
        this.searchDTO = searchDTO;
        Stock.OnStockUpdate += OnStockUpdate;
        InitializeView();
    }

    private void InitializeView()
    {
        // When the price table has several entries, sidPrice and countPrice keep the last one
        // enumerated.
        foreach (string sid in GameData.instance.jsonData["storage"][searchDTO.GamePrice.First().Key.ToString()]["price"].Keys)
        {
            sidPrice = System.Convert.ToInt32(sid);
            countPrice = System.Convert.ToInt32(GameData.instance.jsonData["storage"][searchDTO.GamePrice.First().Key.ToString()]["price"][sid].ToString());
        }

        price.text = countPrice.ToString();
        amountOnStock.text = Stock.instance.GetMaterialCount(searchDTO.GamePrice.First().Key).ToString();
    }

    private void OnStockUpdate()
    {
        amountOnStock.text = Stock.instance.GetMaterialCount(searchDTO.GamePrice.First().Key).ToString();
    }

    public void OnLensBuyButton()
    {
        if(Stock.instance.GetMaterialCount(sidPrice) >= countPrice)
        {
            var key = searchDTO.GamePrice.First().Key;
            var value = searchDTO.GamePrice.First().Value;

            // The amount bought is the first GamePrice value, and the spawned drop shows the same
            // key and amount.
            Stock.instance.Add(key, value);
            Stock.instance.Take(sidPrice, countPrice);

            var reward = UITreasure.CreateSpawner(transform.position + new Vector3(0.5f, 0, 0));
            reward.GenerateTreasure<UIDropItem>(key, value);
        }
        else
        {
            WindowManager.instance.helper.OpenPurchaseWindow(Sid.Gem, WindowPriority.OverOtherWindows);
        }
    }

    public void UnsubscribeOnStockUpdate()
    {
        Stock.OnStockUpdate -= OnStockUpdate;
    }
}
