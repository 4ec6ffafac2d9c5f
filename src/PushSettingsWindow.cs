/*
 * Edits which push notification kinds are enabled, stored as bit flags in one int under
 * PrefsTypes.PushIDS. Start localizes the labels and loads the stored value into _settings and the
 * toggles. Each toggle change flips its bit with XOR, and the save button writes _settings and
 * closes the window.
 */
using System.Collections;
using SaveManagerNamespace;
using UnityEngine;

public class PushSettingsWindow : Window
{
	public enum PushSettings
	{
		/// <summary>
		/// Each value is a distinct power of two so the kinds combine in one int; PrefsSaved is
		/// part of the first-run default but is never visited by the load loop.
		/// </summary>
		PrefsSaved = 1,
		Harvest = 2,
		Mining = 4,
		Animals = 8,
		Craft = 16,
		GoldenDecor = 32,
		EveryDay = 64,
		Temporary = 128
	}

	[SerializeField]
	private UILabel chooseButtonLabel;
	[SerializeField]
	private UILabel harvestLabel;
	[SerializeField]
	private UILabel miningLabel;
	[SerializeField]
	private UILabel animalsLabel;
	[SerializeField]
	private UILabel craftLabel;
	[SerializeField]
	private UILabel goldeDecorLabel;
	[SerializeField]
	private UILabel everyDayLabel;
	[SerializeField]
	private UILabel temporaryLabel;
	[SerializeField]
	private UIToggle harvestToggle;
	[SerializeField]
	private UIToggle miningToggle;
	[SerializeField]
	private UIToggle animalsToggle;
	[SerializeField]
	private UIToggle craftToggle;
	[SerializeField]
	private UIToggle goldeDecorToggle;
	[SerializeField]
	private UIToggle everyDayToggle;
	[SerializeField]
	private UIToggle temporaryToggle;

	/// <summary>
	/// The working flag set. Only OnSaveButtonClick writes it to prefs, so closing any other way
	/// leaves the stored value as it was.
	/// </summary>
	private int _settings;

	public readonly int Harvest = (int)PushSettings.Harvest;
	public readonly int Mining = (int)PushSettings.Mining;
	public readonly int Animals = (int)PushSettings.Animals;
	public readonly int Craft = (int)PushSettings.Craft;
	public readonly int GoldenDecor = (int)PushSettings.GoldenDecor;
	public readonly int EveryDay = (int)PushSettings.EveryDay;
	public readonly int Temporary = (int)PushSettings.Temporary;

	private void Start()
	{
		SetLocales();
		LoadSettings();
	}

	private void SetLocales()
	{
		chooseButtonLabel.text = Lang.localeDictionary["flash:1382952380160"];
		harvestLabel.text = Lang.localeDictionary["flash:1485791399537"];
		miningLabel.text = Lang.localeDictionary["flash:1485791502711"];
		animalsLabel.text = Lang.localeDictionary["flash:1485791531967"];
		craftLabel.text = Lang.localeDictionary["flash:1485791558527"];
		goldeDecorLabel.text = Lang.localeDictionary["flash:1485791583366"];
		everyDayLabel.text = Lang.localeDictionary["flash:1382952380042"];
		temporaryLabel.text = Lang.localeDictionary["flash:1485791644031"];
	}

	public void OnSaveButtonClick()
	{
		SoundManager.Instance.PlaySingle("Click");
		PrefsManager.SetObj(PrefsTypes.PushIDS, _settings);
		CloseWindow();
	}

	public void OnToggleChange(int pushID)
	{
		SoundManager.Instance.PlaySingle("ArrowClick");
		// XOR flips just the bit of pushID, e.g. 10 ^ 2 = 8; calling twice with the same id
		// restores the value.
		_settings = _settings ^ pushID;
	}

	private void LoadSettings()
	{
		int iPushsettings = (int)PrefsManager.GetObj(PrefsTypes.PushIDS);
		// A stored zero is taken as nothing saved, and all eight flags are set as the default,
		// giving 255.
		if (iPushsettings == 0) // Скрипт запущен впервые. Установка всех флагов
		{
			iPushsettings = (int)(PushSettings.PrefsSaved | PushSettings.Harvest | PushSettings.Mining |
				PushSettings.Animals | PushSettings.Craft | PushSettings.GoldenDecor | PushSettings.EveryDay | PushSettings.Temporary);
		}
		_settings = iPushsettings;

		// Walks i = 128, 64, …, 2, reading bits from the highest down; bit 1 is never visited.
		for (int i = (int)PushSettings.Temporary; i > (int)PushSettings.PrefsSaved; i = i / 2)
		{
			// The modulo at the end of each pass strips the bit just read, so iPushsettings / i is
			// 1 when bit i is set, and a set bit gives an inactive toggle. From 255, i = 128 gives
			// 255 / 128 = 1, so Temporary is off, _settings becomes 127 and the remainder is 127.
			bool active = (iPushsettings / i) != 1;
			switch ((PushSettings)i)
			{
				case PushSettings.Harvest:
					harvestToggle.value = active;
					break;
				case PushSettings.Mining:
					miningToggle.value = active;
					break;
				case PushSettings.Animals:
					animalsToggle.value = active;
					break;
				case PushSettings.Craft:
					craftToggle.value = active;
					break;
				case PushSettings.GoldenDecor:
					goldeDecorToggle.value = active;
					break;
				case PushSettings.EveryDay:
					everyDayToggle.value = active;
					break;
				case PushSettings.Temporary:
					temporaryToggle.value = active;
					break;
			}
			_settings ^= i;
			iPushsettings %= i;
		}
	}

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		base.OpenWindow(id, null);
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		// iTween.ScaleFrom animates from zero to the current scale. If the window closes while
		// still growing, scale is restored to one so the next open does not end at the smaller
		// size.
		if (transform.localScale.x < 1)
		{
			transform.localScale = Vector3.one;
		}
		base.CloseWindow(CascadeClose);
	}
}
