/*
 * Turns the panel-local x of the first visible ShopItem into a 0-to-1 ScrollBarValue and raises
 * OnUpdateValue when it changes. Start sets the lower limit from clipOffset.x minus Offset_X, and
 * UpdatePoolScrollView sets the upper one. CheckFirstVisiblePoolElement samples the position, and
 * Update publishes only after that sample moves.
 */
using System;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(UINewPool))]
[RequireComponent(typeof(UIPanel))]
[RequireComponent(typeof(UIScrollView))]
public class UIPoolScrollBar : MonoBehaviour
{
	public UINewPool UIPool
	{
		get
		{
			UINewPool uinewPool;
			// The object cast makes this a plain reference test, so the component is fetched once
			// and then kept.
			if ((object)(uinewPool = this._objectsPool) == null)
			{
				uinewPool = base.GetComponent<UINewPool>();
			}
			this._objectsPool = uinewPool;
			return uinewPool;
		}
	}

	public UIPanel UIPanel
	{
		get
		{
			UIPanel uipanel;
			if ((object)(uipanel = this._uiPanel) == null)
			{
				uipanel = base.GetComponent<UIPanel>();
			}
			this._uiPanel = uipanel;
			return uipanel;
		}
	}

	public UIScrollView UiScrollView
	{
		get
		{
			UIScrollView uiscrollView;
			if ((object)(uiscrollView = this._uiScrollView) == null)
			{
				uiscrollView = base.GetComponent<UIScrollView>();
			}
			this._uiScrollView = uiscrollView;
			return uiscrollView;
		}
	}

	public event Action<float> OnUpdateValue;

	public void Start()
	{
		this._minimumPositionValue = this.UIPanel.clipOffset.x - this.Offset_X;
	}

	public void UpdatePoolScrollView(int elementsCount, int rowsCount, float cellWidth, int visibleElements)
	{
		// Subtracts three from the column count: 20 elements in 2 rows give 7, so cellWidth 100,
		// softness 4 and Offset_X 0 give a limit of 696.
		int num = Mathf.CeilToInt((float)elementsCount / (float)rowsCount) - 3;
		this._maximumPositionValue = num * cellWidth - this.UIPanel.clipSoftness.x - this.Offset_X;
	}

	public void CheckFirstVisiblePoolElement()
	{
		ShopItem[] pooledObjects = this.UIPool.GetPooledObjects<ShopItem>();
		// At least one item must be Visible; otherwise FirstOrDefault returns null and the next
		// line throws.
		ShopItem firstVisibleItem = Enumerable.FirstOrDefault<ShopItem>(pooledObjects, (ShopItem shopItem) => shopItem.Visible);
		this._firstVisibleElementX = this.UIPanel.transform.InverseTransformPoint(firstVisibleItem.transform.position).x;
	}

	public void Update()
	{
		// Moves under 0.1 units neither recompute the value nor raise the event.
		if (Mathf.Abs(this._firstVisibleElementX - this._lastFirstVisibleElementX) > 0.1f)
		{
			this._lastFirstVisibleElementX = this._firstVisibleElementX;
			this.UpdateScrollBar();
			if (this.OnUpdateValue != null)
			{
				this.OnUpdateValue(this.ScrollBarValue);
			}
		}
	}

	public void UpdateScrollBar()
	{
		float distance = Mathf.Abs(this._firstVisibleElementX - this._minimumPositionValue);
		// The value is the distance from the lower limit over the span: limits 0 and 696 with x at
		// -348 give 0.5. Equal limits give Infinity or NaN.
		this.ScrollBarValue = distance / Mathf.Abs(this._maximumPositionValue - this._minimumPositionValue);
	}

	public float ScrollBarValue;

	public float Offset_X;

	private UIPanel _uiPanel;

	private UIScrollView _uiScrollView;

	private UINewPool _objectsPool;

	private float _maximumPositionValue;

	private float _minimumPositionValue;

	private float _firstVisibleElementX;

	private float _lastFirstVisibleElementX;
}
