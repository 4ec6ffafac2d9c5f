/*
 * Sets up an NGUI arrow tip from the key/value hash read by Tip.Initialize. It picks a draw depth,
 * sets the label text, and orients the arrow by mirroring or rotating it. It then starts a looping
 * position tween that puts the arrow just outside the parent's edge on the chosen side and swings
 * it outward and back.
 */
using System;
using System.Linq;
using UnityEngine;

public class ArrowUITip : Tip
{
    public UILabel TextLabel;
    /// <summary>
    /// Side the arrow points from. It is replaced only when the hash has a "dir" key; otherwise the
    /// serialized value stays, and CreatePosTween reads it either way.
    /// </summary>
    public Direction direction;

    UIWidget widget;

    public override void Initialize(object[] args)
    {
        base.Initialize(args);

        widget = GetComponent<UIWidget>();

        // An explicit "depth" wins. Otherwise the arrow goes one above the next free depth under
        // tipParent, and its label one above that, so the text draws over the arrow.
        if (hash.Contains("depth"))
        {
            widget.depth = (int)hash["depth"];
        }
        else if (tipParent != null)
        {
            widget.depth = NGUITools.CalculateNextDepth(tipParent) + 1;
            if (TextLabel != null)
            {
                UIWidget w = TextLabel.GetComponent<UIWidget>();
                if (w != null)
                {
                    w.depth = widget.depth + 1;
                }
            }
        }


        if (hash.Contains("text"))
        {
            string mes = (string)hash["text"];
            if (TextLabel != null)
            {
                TextLabel.text = mes;
            }
        }

        if(hash.ContainsKey("dir"))
        {
            Direction dir = (Direction)hash["dir"];

            if (dir == Direction.Left)
            {
                // Left mirrors the whole arrow on x, then mirrors the label again so its text
                // reads normally. The label is right-aligned, and its saved local position is
                // reassigned after the pivot change, so it stays at the same anchor point.
                Vector3 thisScale = transform.localScale;
                thisScale.x = -thisScale.x;
                transform.localScale = thisScale;
                if (TextLabel != null)
                {
                    thisScale = TextLabel.transform.localScale;
                    thisScale.x = -thisScale.x;
                    TextLabel.transform.localScale = thisScale;
                    TextLabel.alignment = NGUIText.Alignment.Right;
                    Vector3 textPos = TextLabel.transform.localPosition;
                    TextLabel.pivot = UIWidget.Pivot.Right;
                    TextLabel.transform.localPosition = textPos;
                }
            }
            else if(dir == Direction.Top)
            {
                Vector3 thisRot = transform.localEulerAngles;
                thisRot.z = 90;
                transform.localEulerAngles = thisRot;
            }
            else if (dir == Direction.Bottom)
            {
                Vector3 thisRot = transform.localEulerAngles;
                thisRot.z = -90;
                transform.localEulerAngles = thisRot;
            }

            direction = dir;
        }

        TweenPosition Tpos = CreatePosTween();
        if (Tpos != null)
            Tpos.PlayForward();
    }

    TweenPosition CreatePosTween()
    {
        TweenPosition TPos = gameObject.AddComponent<TweenPosition>();
        TPos.style = UITweener.Style.PingPong;
        TPos.duration = 0.5f;
        Vector3 from = transform.localPosition;
        Vector3 to = from;

        // Example with parentSize.x 100, widget width 40 and Direction.Left: from.x moves left by
        // 50 + 20 = 70, and to.x is a further 10 left. PingPong at 0.5 s swings between them. With
        // no "parSize" the offset is only half the widget.
        if (direction == Direction.Left)
        {
            from.x -= parentSize.x / 2 + widget.width / 2f;
            to.x = from.x - widget.width / 4f;
        }
        else if (direction == Direction.Right)
        {
            from.x += parentSize.x / 2 + widget.width / 2f;
            to.x = from.x + widget.width / 4f;
        }
        else if (direction == Direction.Top)
        {
            from.y += parentSize.y / 2 + widget.height / 2f;
            to.y = from.y + widget.height / 4f;
        }
        else if (direction == Direction.Bottom)
        {
            from.y -= parentSize.y / 2 + widget.height / 2f;
            to.y = from.y - widget.height / 4f;
        }

		TPos.from = from;
		TPos.to = to;
		return TPos;
	}

	public enum Direction
	{
		   Left,
		   Top,
		   Right,
		   Bottom
	}
}
