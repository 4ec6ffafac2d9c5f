/*
 * Plays the ParticleSystem and uses a coroutine to keep this object at the attached transform's
 * world position until HideParticle stops both. ShowParticle sets the target before the coroutine
 * first reads it.
 */
using System.Collections;
using UnityEngine;

public class UIAttachedParticle : MonoBehaviour
{
	private void PlayParticle()
	{
		this.ParticleSystem.Play();
		if (this._updateCoroutine != null)
		{
			base.StopCoroutine(this._updateCoroutine);
		}
		this._updateCoroutine = base.StartCoroutine(this.UpdateTransformChange());
	}

	private void StopParticle()
	{
		bool isPlaying = this.ParticleSystem.isPlaying;
		if (isPlaying)
		{
			this.ParticleSystem.Stop();
		}
		if (this._updateCoroutine != null)
		{
			base.StopCoroutine(this._updateCoroutine);
			this._updateCoroutine = null;
		}
	}

	public void ShowParticle(Transform attachedTransform)
	{
		this._attachedTransform = attachedTransform;
		this.PlayParticle();
	}

	public void HideParticle()
	{
		this.StopParticle();
	}

	public IEnumerator UpdateTransformChange()
	{
		for (;;)
		{
			base.transform.position = this._attachedTransform.transform.position;
			// Copying at the end of the frame picks up any movement of the target made earlier in
			// the same frame.
			yield return new WaitForEndOfFrame();
		}
	}

	public bool IsPlay
	{
		get
		{
			return this.ParticleSystem.isPlaying;
		}
	}

	public ParticleSystem ParticleSystem;

	private Transform _attachedTransform;

	private Coroutine _updateCoroutine;
}
