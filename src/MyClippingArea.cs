/*
 * Feeds clip rectangles and soft-edge values into the sprite's material through four indexed pairs
 * of shader properties. It can also remove itself, re-enabling the sprite and unblocking its
 * Replace component.
 */
using UnityEngine;

public class MyClippingArea : MonoBehaviour {

	static int[] ClipRange = 
	{ 
		Shader.PropertyToID("_ClipRange0"), 
		Shader.PropertyToID("_ClipRange1"),
		Shader.PropertyToID("_ClipRange2"),
		Shader.PropertyToID("_ClipRange3"),
	};	

	static int[] ClipArgs = 
	{ 
		Shader.PropertyToID("_ClipArgs0"), 
		Shader.PropertyToID("_ClipArgs1"),
		Shader.PropertyToID("_ClipArgs2"),
		Shader.PropertyToID("_ClipArgs3"),
	};	

	public Vector2 soft;
	public Vector4 cr;

	void Start ()
	{
	}
	
	void SetClipping(int index, Vector4 cr, float angle)
	{
	    // The angle is negated and converted to radians; its sine and cosine go into ClipArgs.
	    angle *= -Mathf.Deg2Rad;
		Vector2 soft = new Vector2(1000f, 1000f);
		if(this.soft.x > 0f) 
		{
			// Softness is the rectangle size divided by the configured value, and a zero setting
			// keeps 1000. For example, width 200 with soft.x 10 gives 20.
			soft.x = cr.z / this.soft.x;
		}
		if(this.soft.y > 0f)
		{
			soft.y = cr.w / this.soft.y;
		}

		// Slots 0 to 3 exist, so any higher index is ignored.
		if(index < MyClippingArea.ClipRange.Length)
		{
			// The range vector holds offset -x/z, -y/w and scale 1/z, 1/w, expressing positions
			// relative to the rectangle's size.
			this.GetComponent<SpriteRenderer>().GetComponent<Renderer>().material.SetVector(MyClippingArea.ClipRange[index], 
			                                                         new Vector4(- cr.x / cr.z, - cr.y / cr.w, 1f / cr.z, 1f / cr.w));		
			this.GetComponent<SpriteRenderer>().GetComponent<Renderer>().material.SetVector(MyClippingArea.ClipArgs[index], 
			                                                         new Vector4(soft.x, soft.y, Mathf.Sin(angle), Mathf.Cos(angle)));
		}
	}

	public void RemoveClipping()
	{
		if(!this.GetComponent<SpriteRenderer>().enabled)
		{
			this.GetComponent<SpriteRenderer>().enabled = true;
		}
		GetComponent<Replace>().isBlocked = false;
		GameObject.Destroy(GetComponent<MyClippingArea>());
	}
}
