/*
 * Drags the attached transform with the first touch and keeps its local position inside one of
 * four rectangles, picked once at Start from the screen's aspect ratio. OnPress stores the touch
 * position and the pressed flag. While pressed, Update adds each frame's finger movement in screen
 * pixels to the local position, then clamps x and y separately against the chosen Bounds.
 */
using System;
using UnityEngine;

public class StrangeScroll : MonoBehaviour
{
	[Header("Scroll Bounds (4:3)")]
	[SerializeField]
	private StrangeScroll.Bounds bounds4k3;

	[SerializeField]
	[Header("Scroll Bounds (16:9)")]
	private StrangeScroll.Bounds bounds16k9;

	[Header("Scroll Bounds (16:10)")]
	[SerializeField]
	private StrangeScroll.Bounds bounds16k10;

	[Header("Scroll Bounds (18:9)")]
	[SerializeField]
	private StrangeScroll.Bounds bounds18k9;

	private StrangeScroll.Bounds bounds;

	private bool isPressed;

	private Vector3 prevMousePosition;

	private void Start()
	{
		this.SetBounds();
	}

	private void SetBounds()
	{
		// The ratio is rounded to one decimal and matched within about 0.1, tested in the order
		// 4:3, 16:10, 16:9. 1920x1080 gives 1.8 and picks 16:9. A ratio of 1.7 fits both the 16:10
		// and 16:9 ranges, so it takes 16:10 because that test comes first. Anything else, such as
		// 2.2 or a portrait ratio below 1, uses the 18:9 bounds.
		double ratio = Math.Round((float)Screen.width / (float)Screen.height, 1);
		if (ratio <= Math.Round(1.3333333333333333, 1) + 0.10000000149011612 && ratio >= Math.Round(1.3333333333333333, 1) - 0.10000000149011612)
		{
			this.bounds = this.bounds4k3;
		}
		else
		{
			if (ratio <= Math.Round(1.6, 1) + 0.10000000149011612 && ratio >= Math.Round(1.6, 1) - 0.10000000149011612)
			{
				this.bounds = this.bounds16k10;
			}
			else
			{
				if (ratio <= Math.Round(1.7777777777777777, 1) + 0.10000000149011612 && ratio >= Math.Round(1.7777777777777777, 1) - 0.10000000149011612)
				{
					this.bounds = this.bounds16k9;
				}
				else
				{
					this.bounds = this.bounds18k9;
				}
			}
		}
	}

	private void OnPress(bool isDown)
	{
		if (isDown)
		{
			// Storing the position at press stops the first Update from jumping by the distance
			// from an old touch.
			this.prevMousePosition = this.MousePosition();
		}
		this.isPressed = isDown;
	}

	private Vector3 MousePosition()
	{
		return Input.GetTouch(0).position;
	}

	private void Update()
	{
		if (this.isPressed)
		{
			Vector3 mousePosition = this.MousePosition();
			Vector3 localPosition = base.transform.localPosition;
			localPosition += mousePosition - this.prevMousePosition;
			if (localPosition.x < this.bounds.xMin)
			{
				localPosition = new Vector3(this.bounds.xMin, localPosition.y);
			}
			if (localPosition.x > this.bounds.xMax)
			{
				localPosition = new Vector3(this.bounds.xMax, localPosition.y);
			}
			if (localPosition.y < this.bounds.yMin)
			{
				localPosition = new Vector3(localPosition.x, this.bounds.yMin);
			}
			if (localPosition.y > this.bounds.yMax)
			{
				localPosition = new Vector3(localPosition.x, this.bounds.yMax);
			}
			base.transform.localPosition = localPosition;
			this.prevMousePosition = mousePosition;
		}
	}

	[Serializable]
	public class Bounds
	{
		public float xMin;

		public float xMax;

		public float yMin;

		public float yMax;
	}
}
