/*
 * Animated chest with a count label and a cloud backing. Initialization resets the tweens and
 * particles, then shows the chest as opened, as next with the cloud, or plain. OpenChest plays the
 * scale and open sequence later. That sequence swaps the sprite to the open chest and starts
 * particles after 0.6 seconds.
 */
using System.Collections;
using UnityEngine;

public class MFloorsChestItem : MonoBehaviour
{
	[SerializeField]
	private UISprite chestSprite;
	[SerializeField]
	private ParticleSystem particle;
	[SerializeField]
	private UISprite cloudBacking;
	[SerializeField]
	private UILabel countLabel;
	[SerializeField]
	private TweenScale cloudTweenScale;
	[SerializeField]
	private TweenPosition chestTweenPosition;
	[SerializeField]
	private TweenScale chestTweenScale;
	private bool isNext;
	private int count;

	public void Initialization(int count, bool isNext = false, bool isOpened = false)
	{
		this.isNext = isNext;
		cloudTweenScale.enabled = false;
		chestTweenPosition.enabled = false;
		ParticleSystem.EmissionModule emission = particle.emission;
		emission.enabled = false;
		this.count = count;
		countLabel.text = count.ToString();
		// An already opened chest hides the cloud and replays the open sequence. The return leaves
		// countLabel.enabled unchanged.
		if (isOpened)
		{
			cloudBacking.gameObject.SetActive(false);
			StartCoroutine(OpenChestCoroutine());
			return;
		}
		if (isNext)
		{
			// Marks the chest as next by enabling the cloud and playing its scale tween.
			SwitchASNext();
		}
		countLabel.enabled = true;
	}

	public void OpenChest()
	{
		chestTweenScale.enabled = true;
		chestTweenScale.PlayForward();
		StartCoroutine(OpenChestCoroutine());
		cloudBacking.gameObject.SetActive(false);
	}

	public void SwitchASNext()
	{
		cloudBacking.enabled = true;
		cloudTweenScale.PlayForward();
	}

	private IEnumerator OpenChestCoroutine()
	{
		chestTweenPosition.PlayForward();
		if (isNext)
		{
			// The cloud tween was disabled in Initialization, so it is enabled before being
			// reversed.
			cloudTweenScale.enabled = true;
			cloudTweenScale.PlayReverse();
		}
		yield return new WaitForSeconds(0.6f);
		chestSprite.spriteName = "ChestOpen";
		chestSprite.MakePixelPerfect();
		particle.gameObject.SetActive(true);
		ParticleSystem.EmissionModule particleEmission = particle.emission;
		particleEmission.enabled = true;
	}
}
