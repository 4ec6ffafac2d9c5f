/*
 * Shows or hides the previous and next arrow buttons, calling SetActive only when
 * the button's state differs from the wanted state (activeSelf when hiding, activeInHierarchy
 * when showing). Because activeInHierarchy is also false under
 * an inactive parent, a Show call still activates the button in that case.
 */
using UnityEngine;

public class UIScrollArrows : MonoBehaviour
{
	public void HideLeft()
	{
		bool activeInHierarchy = this.PreviousButton.gameObject.activeSelf;
		if (activeInHierarchy)
		{
			this.PreviousButton.gameObject.SetActive(false);
		}
	}

	public void HideRight()
	{
		bool activeInHierarchy = this.NextButton.gameObject.activeSelf;
		if (activeInHierarchy)
		{
			this.NextButton.gameObject.SetActive(false);
		}
	}

	public void ShowLeft()
	{
		bool flag = !this.PreviousButton.gameObject.activeInHierarchy;
		if (flag)
		{
			this.PreviousButton.gameObject.SetActive(true);
		}
	}

	public void ShowRight()
	{
		bool flag = !this.NextButton.gameObject.activeInHierarchy;
		if (flag)
		{
			this.NextButton.gameObject.SetActive(true);
		}
	}

	public UIButton PreviousButton;

	public UIButton NextButton;
}
