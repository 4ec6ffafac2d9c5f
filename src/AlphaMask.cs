/*
 * Overwrites the alpha of up to the first three mip levels of the sprite's texture with a ramp
 * that rises by 0.000005 per pixel in array order, keeping RGB as it was. It then uploads the
 * change without recalculating mipmaps.
 */
using UnityEngine;

public class AlphaMask : MonoBehaviour {

	public Texture2D targetTexture;
	public Texture2D originalTexture;
	public Texture2D tmpTexture;

	// Use this for initialization
	void Start () 
	{
		Texture2D tex = GetComponent<SpriteRenderer>().sprite.texture;

		Color[] colors = {Color.red, Color.green, Color.blue};

		int mipMapLength = Mathf.Min(3, tex.mipmapCount);
		for (int i = 0; i < mipMapLength; i++) 
		{
			Color[] cols = tex.GetPixels(i);

			float h = 0;
			int row = 0;
			for (int ii = 0; ii < cols.Length; ii++) 
			{
				
				if (row == 100)
				{
					row = 0;
				}

				cols[ii] = new Color(cols[ii].r, cols[ii].g, cols[ii].b, h);
				h += 0.000005f;
				row++;
			}

			tex.SetPixels(cols, i);
		}


		tex.Apply(false);
	
	}
}
