using System.Collections;
using UnityEngine;

/// <summary>
/// Martin and Jane are hungry: the foods they eat (storage["3288"].food, sid to satiety points),
/// each with the count in stock and an eat button that feeds them and lets the travel go on.
/// </summary>
public class TravelingSatietyWindow : Window
{
	private const string PortalSid = "3288";

	[SerializeField] private GameObject satietyItem;
	[SerializeField] private UILabel titleLabel;

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		base.OpenWindow(id, null);
		titleLabel.text = GameData.instance.jsonData["storage"][PortalSid]["title"].ToString();
		Initialization();
		Stock.OnStockUpdate += Initialization;
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	protected override void Initialization()
	{
		ClearObjects();
		var storage = GameData.instance.jsonData["storage"];
		var food = storage[PortalSid]["food"];
		foreach (string sid in food.Keys)
		{
			var go = NGUITools.AddChild(grid, satietyItem);
			objectsToClear.Add(go);
			var item = go.GetComponent<TravelingSatietyItem>();
			item.Initialization(new TravelingSatietyItemData
			{
				Sid = int.Parse(sid),
				Title = storage[sid]["title"].ToString(),
				Sprite = SpriteManager.instance.GetSprite(sid),
				AddFoodEnergyCount = int.Parse(food[sid].ToString()),
				HaveItemCount = Stock.instance.GetMaterialCount(int.Parse(sid))
			});
			item.OnEeat = Eat;
		}
		grid.GetComponent<UIGrid>().Reposition();
	}

	private void Eat(int sid, int points)
	{
		TravelingManager.Instance.Eat(sid, points);
		CloseWindow();
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		Stock.OnStockUpdate -= Initialization;
		base.CloseWindow(CascadeClose);
		ClearObjects();
	}
}
