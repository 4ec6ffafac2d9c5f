using UnityEngine;

/// <summary>
/// Hint beside the gem counter telling how many gems were just added (+) or spent (-); it shows for
/// a few seconds and hides again.
/// </summary>
public class PurchaseTip : MonoBehaviour
{
	private const float ShowTime = 2f;

	[SerializeField] private UILabel countLabel;

	public void ShowHint(int count)
	{
		countLabel.text = count > 0 ? "+" + count : count.ToString();
		NGUITools.SetActive(gameObject, true);
		CancelInvoke("Hide");
		Invoke("Hide", ShowTime);
	}

	private void Hide()
	{
		NGUITools.SetActive(gameObject, false);
	}
}
