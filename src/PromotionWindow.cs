/*
 * Shows a promotion window. The artwork loads once on awake. Every open refills the picture and
 * two localized labels and replays the scale tween, and a public handler opens a store page.
 */
using System.Collections;
using UnityEngine;

public class PromotionWindow : Window
{
	public UI2DSprite cloudFarmSprite;
	private Sprite sprite;

	public UILabel promoText;

	public UILabel mainLabel;

	private void Awake()
	{
		sprite = Resources.Load<Sprite>("BigSprites/CrossPromotion/TotemLumEn");
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
	}

    public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		base.OpenWindow(id, contentParams);
		Initialization();

		gameObject.transform.localScale = Vector3.one;
		// Resetting to the start before PlayForward makes each open replay the whole tween rather
		// than only what remains of it.
		GetComponent<TweenScale>().ResetToBeginning();
		GetComponent<TweenScale>().PlayForward();
	}

	protected override void Initialization()
	{
		cloudFarmSprite.sprite2D = sprite;
		promoText.text = Lang.localeDictionary["flash:1478514171489"];
		mainLabel.text = Lang.localeDictionary["flash:1478515582601"];
	}

	public void PlayCloudFarmGame()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.Drasarex.CloudKingdom&hl=uk");
	}
}
