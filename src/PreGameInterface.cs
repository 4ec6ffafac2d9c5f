/*
 * Shows the Russian logo and loading text when the current language is "ru", and the English logo
 * and text for any other language.
 */
using UnityEngine;

public class PreGameInterface : MonoBehaviour
{
	[SerializeField]
	private Sprite engLogo;

	[SerializeField]
	private Sprite rusLogo;

	[SerializeField]
	private UILabel loadingLabelUI;

	[SerializeField]
	private UI2DSprite logoUI;

	private void Start()
	{
		if (Lang.GetCurrLanguage() == "ru")
		{
			logoUI.sprite2D = rusLogo;
			loadingLabelUI.text = "Загрузка";
		}
		else
		{
			logoUI.sprite2D = engLogo;
			loadingLabelUI.text = "Loading";
		}
	}
}
