/*
 * A tooltip window whose optional background is sized to its text. Initialize places it at the
 * "pos" argument and puts the background and label 50 depths above what already sits under the
 * tip's parent. SetText resizes the background after every text change.
 */
using System;
using UnityEngine;

public class LitheWindow : TipWindow
{
	public UISprite background;

	public override void Initialize(object[] args)
	{
		base.Initialize(args);
		if (hash.Contains("pos"))
		{
			Vector3 position = (Vector3)hash["pos"];
			if (background != null)
			{
				background.depth = NGUITools.CalculateNextDepth(tipParent) + 50;
				labelText.depth = NGUITools.CalculateNextDepth(background.gameObject) + 50;
			}
			else
			{
				labelText.depth = NGUITools.CalculateNextDepth(tipParent) + 50;
			}
			base.transform.localPosition = position;
		}
	}

	public override void SetText(string text)
	{
		base.SetText(text);
		CalculateBounds();
	}

	public virtual void CalculateBounds()
	{
		if (background != null)
		{
			// The size is the printed size times the label's scale plus the label's absolute
			// offset; for example, a print of 200 × 40 at scale 1 and offset (10, 5) gives 210 ×
			// 45.
			Vector2 printedSize = labelText.printedSize;
			Vector3 localScale = labelText.transform.localScale;
			printedSize.x *= localScale.x;
			printedSize.x += Math.Abs(labelText.transform.localPosition.x);
			printedSize.y *= localScale.y;
			printedSize.y += Math.Abs(labelText.transform.localPosition.y);
			// In the tutorial, while the tutorial window is shown, the backing is 10 smaller each
			// way and the label moves to its centre plus 9; the 210 × 45 example becomes 200 × 35,
			// with the label at (100, 26).
			if (WorldManager.instance.worldState == WorldState.TUTORIAL && WindowManager.instance.GetWindow<TutorialWindow>().gameObject.activeInHierarchy)
			{
				background.width = Mathf.RoundToInt(printedSize.x) - 10;
				background.height = Mathf.RoundToInt(printedSize.y) - 10;
				labelText.transform.localPosition = new Vector3(background.width / 2, background.height / 2 + 9f);
			}
			else
			{
				background.width = Mathf.RoundToInt(printedSize.x);
				background.height = Mathf.RoundToInt(printedSize.y);
			}
		}
	}
}
