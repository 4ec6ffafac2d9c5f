/*
 * Shows one chemical as a draggable NGUI item whose sprite comes from its sid and whose look
 * follows stock. Setting Chemical loads the sprite and caches whether the material is in stock.
 * Setting Active then either shows the stock count at full alpha or dims and locks the item.
 * Dragging clones the item, and the clone marks targetToPlace as it moves and offers itself on
 * drop. The original listens to ChemicalColb.ChemicalPlaced and refreshes its Active state from
 * stock after each placement.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChemicalItem : UIDragDropItem
{
	[SerializeField] private bool CanDrag;
	public ChemicalColb targetToPlace;
	public GameObject dragRoot;
	[SerializeField] private UI2DSprite spriteRenderer;
	[SerializeField] private UILabel count;
	private Chemical chemical;
	private bool active;
	/// <summary>
	/// Cached stock check for this chemical's sid, refreshed by Init and the dimmed branch of
	/// Active; false makes a press open help instead.
	/// </summary>
	private bool f;
	[SerializeField] private Color tint = Color.white;
	public delegate void PlacedHandler();
	public event PlacedHandler Place;

	#region Properties
	public Chemical Chemical
	{
		get { return chemical; }
		set
		{
			chemical = value;
			Init();
		}
	}

	public bool Active
	{
		set
		{
			active = value;
			// Full display also needs the list window to be open; without it even true takes the
			// dimmed branch below, though active still stores true.
			if(value && WindowManager.instance.GetWindow<ChemicalListWindow>() != null)
			{
				if (count)
				{ 
					count.gameObject.SetActive(true);
					count.text = "x" + Stock.instance.GetMaterialCount(int.Parse(Chemical.sid));
				}

				spriteRenderer.alpha = 1f;

				interactable = true;
			}
			else
			{
				if (count)
				{ 
					count.gameObject.SetActive(false);
				}

				f = Stock.instance.CheckMaterial(int.Parse(Chemical.sid));

				spriteRenderer.alpha = 0.5f;

				interactable = false;
			}
		}
		get
		{
			return active;
		}
	}
	#endregion

	void Start()
	{
		base.Start();
	}

	private void Init()
	{
		spriteRenderer.sprite2D = SpriteManager.instance.GetSprite(Chemical.sid);
		spriteRenderer.MakePixelPerfect();
		f = Stock.instance.CheckMaterial(int.Parse(Chemical.sid));
	}

	protected void OnPress(bool isDown)
	{
		base.OnPress(isDown);
		
		// Runs only on press-down for a material not in stock: it plays the click, opens help for
		// the item and closes the laboratory window.
		if(isDown && !f)
		{
			Search();

			WindowManager.instance.GetWindow<ChemicalLaboratoryWindow>().CloseWithSound();
		}
	}

	public override void StartDragging()
	{
		if(!interactable)
			return;

		if (!mDragging)
		{
			if (cloneOnDrag)
			{
				mPressed = false;
				GameObject go = NGUITools.AddChild(transform.parent.gameObject, gameObject);
				go.transform.localPosition = transform.localPosition;
				go.transform.localRotation = transform.localRotation;
				go.transform.localScale = transform.localScale;
				UIButtonColor bc = go.GetComponent<UIButtonColor>();
				if (bc != null) bc.defaultColor = GetComponent<UIButtonColor>().defaultColor;
				if (mTouch != null && mTouch.pressed == gameObject)
				{
					mTouch.current = go;
					mTouch.pressed = go;
					mTouch.dragged = go;
					mTouch.last = go;
				}
				
				// The clone is given the touch and starts as already dragging. It then receives
				// the same Chemical, which reruns Init for its sprite, and its count label is
				// hidden.
				ChemicalItem item = go.GetComponent<ChemicalItem>();
				
				item.mTouch = mTouch;
				item.mPressed = false;
				item.mDragging = true;
				item.Start();
				item.OnClone(gameObject);
		
				item.OnDragDropStart();
				item.Chemical = Chemical;

				item.count.gameObject.SetActive(false);

				// Removing the handler before adding it keeps a single subscription, however many
				// times this item is dragged.
				ChemicalColb.ChemicalPlaced -= OnChemicalPlaced;
				ChemicalColb.ChemicalPlaced += OnChemicalPlaced;

				// This is necessary for the touch to carry over properly
				if (UICamera.currentTouch == null) UICamera.currentTouch = mTouch;
				mTouch = null;
				UICamera.Notify(gameObject, "OnPress", false);
				UICamera.Notify(gameObject, "OnHover", false);
			}
			else
			{
				mDragging = true;
				OnDragDropStart();
			}
		}
	}

	protected override void OnDragDropMove(Vector2 delta)
	{
		mTrans.localPosition += (Vector3)delta;

		// Contains gets the world position, so the silhouette shows while the item's pivot is over
		// targetToPlace and clears as soon as it leaves.
		if(targetToPlace.Contains(mTrans.position))
		{
			targetToPlace.PlaceSilhouette(Chemical.sid);
		}
		else
		{
			targetToPlace.PlaceSilhouette(null);
		}
	}

	protected override void OnDragDropEnd()
	{
		if(targetToPlace.TryToPlace(Chemical, transform.position))
		{
			// Destroy(this) removes only this component and leaves the GameObject in place; the
			// item leaves draggedItems whether or not it was placed.
			Destroy(this);
		}
		
		draggedItems.Remove(this);
	}
	
	public void Search()
	{
		SoundManager.Instance.PlaySingle("Click");
		Helper.ItemDoubleHelp(Chemical.sid);
	}

	private void OnChemicalPlaced()
	{
		Active = Stock.instance.CheckMaterial(int.Parse(chemical.sid));
	}

	void OnDestroy()
	{
		ChemicalColb.ChemicalPlaced -= OnChemicalPlaced;
	}

}
