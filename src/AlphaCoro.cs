/*
 * Fades the attached sprite from its current alpha to zero when the object starts, at a rate of
 * one unit of alpha per second. Each coroutine step changes only the alpha channel of the renderer
 * colour, then waits for the next fixed update. A matching fade-in coroutine raises alpha toward
 * one in the same way.
 */
using UnityEngine;
using System.Collections;

public class AlphaCoro : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
		StartCoroutine(FadeOutSprite(this.gameObject, 1));
	}

	IEnumerator FadeInSprite(GameObject obj, float speed)
	{
		SpriteRenderer renderer = obj.GetComponent<SpriteRenderer>();
		float alpha = renderer.color.a;

		while (alpha < 1.0f)
		{
			if(!renderer)
			{
				break;
			}

			alpha += Time.deltaTime * speed;
			if (alpha > 1.0f)
			{
				alpha = 1.0f;
			}

			renderer.color = new Color(renderer.color.r, 
			                           renderer.color.g, 
			                           renderer.color.b, 
			                           alpha);
			yield return new WaitForFixedUpdate();

		}
	}

	IEnumerator FadeOutSprite(GameObject obj, float speed)
	{
		SpriteRenderer renderer = obj.GetComponent<SpriteRenderer>();
		float alpha = renderer.color.a;
		
		while (alpha > 0)
		{
			if(!renderer)
			{
				break;
			}

			// Each step subtracts elapsed time times speed, then clamps at zero so the loop ends.
			// For example, with speed 1 and a 0.02 s step, alpha 1 drops to 0.98, and the fade
			// takes about fifty steps.
			alpha -= Time.deltaTime * speed;
			if (alpha < 0.0f)
			{
				alpha = 0.0f;
			}

			renderer.color = new Color(renderer.color.r, 
			                           renderer.color.g, 
			                           renderer.color.b, 
			                           alpha);
			yield return new WaitForFixedUpdate();
		}
	}
}
