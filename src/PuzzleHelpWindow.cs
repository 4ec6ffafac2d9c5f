/*
 * Shows a help window with five localized labels filled on every open, and grows it from zero
 * scale over half a second.
 */
using System.Collections;
using UnityEngine;

public class PuzzleHelpWindow : Window
{
	[SerializeField]
	private UILabel helpTextLocale;
	[SerializeField]
	private UILabel task1TextLocale;
	[SerializeField]
	private UILabel task2TextLocale;
	[SerializeField]
	private UILabel task3TextLocale;
	[SerializeField]
	private UILabel task4TextLocale;

	/// <summary>
	/// Runs on each OpenWindow call, so the labels read the locale dictionary afresh every time.
	/// </summary>
	protected override void Initialization()
	{
		helpTextLocale.text = Lang.localeDictionary["flash:1382952380254"];
		task1TextLocale.text = Lang.localeDictionary["flash:1525274952623"];
		task2TextLocale.text = Lang.localeDictionary["flash:1525274996379"];
		task3TextLocale.text = Lang.localeDictionary["flash:1525275018307"];
		task4TextLocale.text = Lang.localeDictionary["flash:1525275190577"];
	}

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		// The contentParams passed in are not forwarded; base receives null.
		base.OpenWindow(id, null);
		Initialization();

		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}
}
