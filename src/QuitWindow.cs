/*
 * Quit confirmation dialog: Start fills its four labels from the locale dictionary, Quit exits the
 * application, and NotQuit plays a click and closes the window.
 */
using System.Collections;
using UnityEngine;

public class QuitWindow : Window
{
	public UILabel titleLabel;

	public UILabel messageLabel;

	public UILabel quitLabel;

	public UILabel noLabel;

	private void Start()
	{
		titleLabel.text = Lang.localeDictionary["flash:1480441377730"];
		messageLabel.text = Lang.localeDictionary["flash:1480441616658"];
		quitLabel.text = Lang.localeDictionary["flash:1480442133790"];
		noLabel.text = Lang.localeDictionary["flash:1480442323526"];
	}

	public void Quit()
	{
		Application.Quit();
	}

	public void NotQuit()
	{
		SoundManager.Instance.PlaySingle("Click");
		CloseWindow();
	}

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id);
		// Scale is restored to one before ScaleFrom, so the window grows to full size even after
		// an interrupted animation.
		if (base.transform.localScale.x < 1f)
		{
			base.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		iTween.ScaleFrom(base.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	public override void CloseWindow(bool CasscadeClose = false)
	{
		base.CloseWindow(CasscadeClose);
	}
}
