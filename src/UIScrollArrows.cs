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
		if (this.PreviousButton.gameObject.activeSelf)
		{
			this.PreviousButton.gameObject.SetActive(false);
		}
	}

	public void HideRight()
	{
		if (this.NextButton.gameObject.activeSelf)
		{
			this.NextButton.gameObject.SetActive(false);
		}
	}

	public void ShowLeft()
	{
		if (!this.PreviousButton.gameObject.activeInHierarchy)
		{
			this.PreviousButton.gameObject.SetActive(true);
		}
	}

	public void ShowRight()
	{
		if (!this.NextButton.gameObject.activeInHierarchy)
		{
			this.NextButton.gameObject.SetActive(true);
		}
	}

	public UIButton PreviousButton;

	public UIButton NextButton;
}
