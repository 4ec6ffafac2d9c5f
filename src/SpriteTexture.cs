using UnityEngine;

public class SpriteTexture : MonoBehaviour {
	/// <summary>
	/// The sprite.
	/// </summary>
	public Sprite sprite;
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	public void Awake() {
		Apply();
	}
	
	/// <summary>
	/// Apply this instance.
	/// </summary>
	public void Apply() {
		sprite = GetComponent<SpriteRenderer>().sprite;
		GetComponent<Renderer>().material.mainTexture = sprite.texture;
		GetComponent<Renderer>().material.mainTextureScale = new Vector2(sprite.textureRect.width / sprite.texture.width, sprite.textureRect.height / sprite.texture.height);
		GetComponent<Renderer>().material.mainTextureOffset = new Vector2(sprite.textureRect.x / sprite.texture.width, sprite.textureRect.y / sprite.texture.height);
	}
}
