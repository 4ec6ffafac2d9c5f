/*
 * Creates world-space TextMesh labels and NGUI labels that rise, fade and destroy themselves.
 * createTextMesh makes every TextMesh, taking color and size from FontText and the font from
 * MaterialManager. The public methods place the label and then run either a coroutine hosted on
 * the label itself or iTween and NGUI tweens, and schedule its destruction. No state is kept
 * between calls.
 */
using UnityEngine;
using System.Collections;

public class HUDText{
	
	public static void PutTextOnScreenFly(string text, Vector3 viewp_pos, float waitTime)
	{
		// The text is parented to the main camera so it moves with the view; this throws if no
		// camera is tagged MainCamera.
		TextMesh tm = createTextMesh (99, Camera.main.transform);
		tm.text = text;
		// Viewport x and y run from 0 to 1 across the screen, and z is the distance in front of
		// the camera.
		tm.transform.position = Camera.main.ViewportToWorldPoint (viewp_pos);

		// A static class cannot run coroutines, so a component added to the text hosts one;
		// destroying the text also stops the coroutine.
		EmptyMonoBehaivour emb = tm.gameObject.AddComponent<EmptyMonoBehaivour>();
		emb.StartCoroutine( fly(tm.transform, waitTime) );
	}

	public static GameObject CreateText(string text, int sortingOrder, Transform parent = null) {

		TextMesh tm = createTextMesh (sortingOrder, parent);
		tm.text = text;

		tm.transform.localPosition = new Vector3 (0.6f, 0.2f, 0);

		return tm.gameObject;
	}

	public static GameObject CreateTextUnparent (string text, int sortingOrder, Vector3 localOffset, Transform parent = null, bool moveUp = true) {
		
		GameObject go = CreateText (text, sortingOrder, parent);
		go.transform.localPosition += localOffset;
		// Setting the parent to null keeps the world position, so the text stays where it was
		// while its former parent moves on.
		go.transform.parent = null;

		Vector3 scale = go.transform.localScale;
		// createTextMesh may have set x to -1 to cancel a flipped parent; after detaching, a
		// positive x keeps the text from showing mirrored.
		scale.x = Mathf.Abs (scale.x);
		go.transform.localScale = scale;

		float offsetY = moveUp ? +0.5f : -0.5f;
		iTween.MoveTo(go, iTween.Hash("islocal", true, "y", go.transform.localPosition.y + offsetY,  "movetopath", true,  "time", 1.2f,  "easetype", iTween.EaseType.easeInOutSine));
		iTween.ColorTo(go, iTween.Hash("color", new Color(1,1,1,0), "time", 1.5f,  "easetype", iTween.EaseType.easeInOutSine));

		// The text is destroyed when the 1.2 s move ends.
		GameObject.Destroy(go, 1.2f);

		return go;
	}

	public static void SetTextParams(GameObject text, Color col, float characterSize){
		if (text == null)
			return;
		// GetComponent returns null when the object has no TextMesh, and the next line then
		// throws.
		TextMesh tm = text.GetComponent<TextMesh> ();
		tm.color = col;
		tm.characterSize = characterSize;
	}

	public static void AttachSprite(GameObject text, int spriteSid, Vector3 spriteScale){

		// Anchors the text at its middle-left, so it extends rightward from its position next to
		// the sprite placed below.
		text.GetComponent<TextMesh>().anchor = TextAnchor.MiddleLeft;

		GameObject go = new GameObject();
		// As a child of the text, the sprite moves and is destroyed with it.
		go.transform.parent = text.transform;
		go.transform.localPosition = new Vector3(0.35f, 0.03f, 0);
		go.transform.localEulerAngles = Vector3.zero;
		go.transform.localScale = spriteScale;

		SpriteRenderer spriteRend = go.AddComponent<SpriteRenderer>();

		if(MaterialManager.instance.fallingSpriteMaterial != null) {
			spriteRend.sharedMaterial = MaterialManager.instance.fallingSpriteMaterial;
		}
		spriteRend.sprite = SpriteManager.instance.GetSprite(spriteSid.ToString());
		spriteRend.sortingLayerName = "OverUILayer";
		// This order is close to the 32767 ceiling, so the sprite draws over other renderers in
		// that layer.
		spriteRend.sortingOrder = 32000;

		iTween.ColorTo(go, iTween.Hash("color", new Color(1,1,1,0), "time", 1.5f,  "easetype", iTween.EaseType.easeInOutSine));
	}

	static IEnumerator fly(Transform trans, float waitTime) {

		yield return new WaitForSeconds(waitTime);

		float t = 0f;
		Renderer rend = trans.gameObject.GetComponent<Renderer>();
		// Reading material gives this renderer its own material copy, so the fade changes only
		// this text.
		Color col = rend.material.color;

		// For two seconds the text rises one unit per second and alpha falls by a third per
		// second, e.g. from 1 to about 0.33, before the object is destroyed.
		while(t < 2f){
			Vector3 pos = trans.localPosition;
			pos.y += Time.deltaTime; 
			trans.localPosition = pos;
			t += Time.deltaTime;

			col.a -= Time.deltaTime / 3;
			rend.material.color = col;
			yield return null;
		}

		GameObject.Destroy(trans.gameObject);
	}

	static TextMesh createTextMesh(int sortingOrder, Transform parent = null){

		GameObject go = new GameObject("Text");
		go.transform.parent = parent;
		Vector3 scale = Vector3.one;
		if (parent != null) {
			// A child scale of -1 under a mirrored parent cancels the flip, so the text does not
			// render backwards.
			scale.x = parent.localScale.x < 0 ? -1 : 1;
		}
		go.transform.localScale = scale;

		go.AddComponent<TextMesh>();
		go.transform.localRotation = Quaternion.Euler(new Vector3(0,0,0));

		TextMesh tm = go.GetComponent<TextMesh>();
		tm.characterSize = 0.04f;
		tm.color = FontText.instance.color;
		tm.fontSize = FontText.instance.fontSize;
        tm.font = MaterialManager.instance.mainFont;

		Renderer rend = tm.GetComponent<Renderer>();
        rend.sharedMaterial = tm.font.material;
		rend.sortingLayerName = "OverUILayer";
		// The sort order is always 5 above the requested one, e.g. 99 becomes 104.
		rend.sortingOrder = sortingOrder + 5;

		return tm;
	}
		
	/// <summary>
	/// This is a coroutine: callers must start it with StartCoroutine or nothing happens.
	/// </summary>
	public static IEnumerator PutTextOnGUIFlyUp(string text, Transform parent, float waitTime = 0f)
	{
        yield return new WaitForSeconds(waitTime);

		GameObject textGO = NGUITools.AddChild(parent.gameObject, PrefabsManager.instance.itemsLoss);

		UILabel label = textGO.GetComponent<UILabel>();
		label.text = text;
		textGO.transform.localScale = Vector3.one;

		Color tweenColor = label.color;
		tweenColor.a = 0f;

		TweenPosition.Begin(textGO, 3, new Vector3(textGO.transform.localPosition.x, textGO.transform.localPosition.y + 70, 0));
		TweenColor.Begin(textGO, 3, tweenColor);
		// The label is destroyed half a second after the 3 s tweens end, so the fade finishes
		// first.
		GameObject.Destroy(textGO, 3.5f);
	}
}
