/*
 * Strip entry that counts down once per second from timeForBank, showing the time left, and asks
 * the sales presenter to remove it at zero. Presses toggle the main camera unless the interface is
 * hidden. Clicks open a purchase window, and an optional tween pulses after a random delay.
 */
using System.Collections;
using UnityEngine;

public class SaleBankItem : MonoBehaviour, ISortable
{
	[HideInInspector]
	public int timeForBank;
	[HideInInspector]
	public int numberInScroll;

	[SerializeField] private UISprite back;
	[SerializeField] private UISprite itemSprite;
	[SerializeField] private UILabel timeLabel;
	[SerializeField] private TweenScale tween;

	private int _leftTime;
	
	[HideInInspector]
	public int SortOrder
	{
		get;
		set;
	}

	private void Start()
	{
		// timeForBank is read only here, so it must be set before Start runs.
		_leftTime = timeForBank;
		StartCoroutine(Tick());
	}

	public void SetNewBankTime(int newTime)
	{
		_leftTime = newTime;
	}
	
	IEnumerator Tick()
	{
		while (_leftTime > 0)
		{
			timeLabel.text = TimeConverter.timeToString(_leftTime);
			_leftTime--;
			yield return new WaitForSeconds(1f);
		}
		TopPanelBridge.UIPanel.GetSalesPresenter().DeleteSaleBankItem(this);
	}

	void OnPress(bool isDown)
	{
		if (InterfaceManager.instance.isHide)
		{
			return;
		}

		MainCameraController.instance.EnableDisableCamera(isDown, false, false);
	}

	private void Pulse()
	{
		if (tween)
		{
			tween.ResetToBeginning();
			tween.PlayForward();
		}
	}

	public void RepeatPulse()
	{
		var timeForPulse = Random.Range(5, 10);
		// Pulses once, 5 to 9 seconds later, since the integer Range excludes its upper bound.
		Invoke("Pulse", timeForPulse);
	}

	public void OnClick()
	{
		SoundManager.Instance.PlaySingle("Click");
		WindowManager.instance.helper.OpenPurchaseWindow(27);
	}
}
