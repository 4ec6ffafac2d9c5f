/*
 * Turns the sprite off and straight back on so NGUI redraws it.
 */
using UnityEngine;

public class SpriteDraw : MonoBehaviour {
	 public UI2DSprite sprite;

	public void UpdateSprite()
	{
		sprite.enabled = false;
		sprite.enabled = true;
	}
}
