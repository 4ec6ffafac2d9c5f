using UnityEngine;

/// <summary>
/// Outlines the TextMesh on this object with dark copies of it shifted a little in four
/// directions and drawn just behind it. UpdateFont copies the current text to the outline.
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class FontOutline : MonoBehaviour {

	[SerializeField] private float pixelSize = 0.03f;
	[SerializeField] private Color outlineColor = Color.black;

	private static readonly Vector3[] Directions = {
		Vector3.up, Vector3.down, Vector3.left, Vector3.right
	};

	private TextMesh mainText;
	private TextMesh[] outline;

	private void Start() {
		UpdateFont();
	}

	public void UpdateFont() {
		if (outline == null) {
			CreateOutline();
		}

		var mainRenderer = mainText.GetComponent<Renderer>();
		foreach (var copy in outline) {
			copy.text = mainText.text;
			copy.anchor = mainText.anchor;
			copy.font = mainText.font;
			copy.fontSize = mainText.fontSize;
			copy.characterSize = mainText.characterSize;

			var copyRenderer = copy.GetComponent<Renderer>();
			copyRenderer.sharedMaterial = mainRenderer.sharedMaterial;
			copyRenderer.sortingLayerName = mainRenderer.sortingLayerName;
			copyRenderer.sortingOrder = mainRenderer.sortingOrder - 1;
		}
	}

	private void CreateOutline() {
		mainText = GetComponent<TextMesh>();
		outline = new TextMesh[Directions.Length];
		for (int i = 0; i < Directions.Length; i++) {
			var go = new GameObject("Outline");
			go.transform.parent = transform;
			go.transform.localPosition = Directions[i] * pixelSize;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			outline[i] = go.AddComponent<TextMesh>();
			outline[i].color = outlineColor;
		}
	}
}
