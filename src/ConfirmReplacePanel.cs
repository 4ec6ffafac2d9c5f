/*
 * Lays out and shows the placement confirmation panel for the unit being placed, and attaches it
 * above that unit. Initialization picks one of five fixed layouts from the unit's Replace flags
 * and its type. Each layout sets the background scale, turns buttons on or off, and positions
 * them. Callers attach the panel with AttachToGO and then MoveToCenter, start the confirm buttons'
 * checks with StartCheckConfirmReplace, and park the panel again with DetachFromGO.
 */
using System.Linq;
using LitJson;
using UnityEngine;

public class ConfirmReplacePanel : MonoBehaviour {

	public ConfirmReplace confirm;
	public ConfirmReplace cancel;
	public ConfirmReplace delete;
	public ConfirmReplace rotate;
	public ConfirmReplace returnToStock;
	public GameObject back;
	public delegate void UnitTake(Replace replace);
	public delegate void UnitFree(Replace replace);
	public delegate void UnitDelete(Replace replace);

	/// <summary>
	/// Cached by Instance and cleared in OnDestroy, so after the panel is destroyed the next access
	/// searches the scene again.
	/// </summary>
	private static ConfirmReplacePanel _instance;
	public static ConfirmReplacePanel Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<ConfirmReplacePanel>();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// The GameObject must carry a Unit. Shop items and units that cannot be removed get only
	/// confirm and cancel, plus rotate for Decor, Golden or SingleDecor that is not TileDecor.
	/// </summary>
	public void Initialization(GameObject go) {
		var unit = go.GetComponent<Unit>();

		if (unit.replace.fromShop || unit.replace.cantBeRemoved) {
			if ((unit is Decor || unit is Golden || unit is SingleDecor) && !(unit is TileDecor)) {
				MakePanelRotateNonRemove();
			} else {
				MakePanelForNonRemoveItem();
			}
			return;
		}
		// && binds tighter than ||, so CustomInfo selects the return-to-stock layouts for any unit
		// type. Automatic does so only for a Decor whose storage entry allows it.
		if (unit is Decor
		    && unit.replace.returnToStockMenuOptions == ReturnToStockMenuOptions.Automatic && CanBePlacedToStock(unit) || 
		        unit.replace.returnToStockMenuOptions == ReturnToStockMenuOptions.CustomInfo) {
			if ((unit is Decor || unit is Golden) && !(unit is TileDecor)) {
				MakePanelWithRetunToStock();
			} else {
				MakePanelWithRetunToStockRotate();
			}
		} else {
			if ((unit is Decor || unit is Golden) && !(unit is TileDecor)) {
				MakePanelRotate();
			} else {
				MakePanel();
			}
		}
	}

	/// <summary>
	/// Layout with three buttons (confirm, cancel, rotate) on the narrower background. Delete and
	/// return-to-stock are hidden.
	/// </summary>
	void MakePanelRotateNonRemove() {
		back.transform.localScale = new Vector3 (0.7894887f, 0.6957625f, 1f);
		
		EnableDisable(confirm.gameObject, true);
		confirm.transform.localPosition = new Vector3 (-0.9f, 0.25f, 0f);
		
		EnableDisable(cancel.gameObject, true);
		cancel.transform.localPosition = new Vector3 (-0.13f, 0.25f, 0f);
		
		EnableDisable(rotate.gameObject, true);
		rotate.transform.localPosition = new Vector3 (0.65f, 0.25f, 0f);
		
		EnableDisable (delete.gameObject, false);
		EnableDisable (returnToStock.gameObject, false);
	}
	
	/// <summary>
	/// This is the only layout that also moves the background, centring two buttons at x = ±0.4.
	/// </summary>
	void MakePanelForNonRemoveItem() {
		back.transform.localScale = new Vector3 (0.63f, 0.7f, 1f);
		back.transform.localPosition = new Vector3 (0f, 0.228f, 0f);
		
		
		EnableDisable(confirm.gameObject, true);
		confirm.transform.localPosition = new Vector3 (-0.4f, 0.25f, 0f);
		EnableDisable(cancel.gameObject, true);
		cancel.transform.localPosition = new Vector3 (0.4f, 0.25f, 0f);
		EnableDisable (delete.gameObject, false);
		EnableDisable (rotate.gameObject, false);
		EnableDisable (returnToStock.gameObject, false);
	}
	
	/// <summary>
	/// Wider background with four buttons spaced 0.775 apart: confirm, cancel, delete and
	/// return-to-stock. Rotate is hidden.
	/// </summary>
	void MakePanelWithRetunToStockRotate() {
		back.transform.localScale = new Vector3 (0.94f, 0.6957625f, 1f);
		
		EnableDisable(confirm.gameObject, true);
		confirm.transform.localPosition = new Vector3 (-1.15f, 0.25f, 0f);
		
		EnableDisable(cancel.gameObject, true);
		cancel.transform.localPosition = new Vector3 (-0.375f, 0.25f, 0f);
		
		EnableDisable(delete.gameObject, true);
		delete.transform.localPosition = new Vector3 (0.375f, 0.25f, 0f);
		
		EnableDisable(returnToStock.gameObject, true);
		returnToStock.transform.localPosition = new Vector3 (1.15f, 0.25f, 0f);
		
		EnableDisable (rotate.gameObject, false);
	}

	/// <summary>
	/// The widest background, with all five buttons spaced 0.775 apart from x = -1.55 to 1.55.
	/// </summary>
	void MakePanelWithRetunToStock() {
		back.transform.localScale = new Vector3 (1.09f, 0.6957625f, 1f);
		
		EnableDisable(confirm.gameObject, true);
		confirm.transform.localPosition = new Vector3 (-1.55f, 0.25f, 0f);
		EnableDisable(cancel.gameObject, true);
		cancel.transform.localPosition = new Vector3 (-0.775f, 0.25f, 0f);
		EnableDisable(rotate.gameObject, true);
		rotate.transform.localPosition = new Vector3 (0f, 0.25f, 0f);
		EnableDisable(delete.gameObject, true);
		delete.transform.localPosition = new Vector3 (0.775f, 0.25f, 0f);
		EnableDisable(returnToStock.gameObject, true);
		returnToStock.transform.localPosition = new Vector3 (1.55f, 0.25f, 0f);
	}
	
	void MakePanel() {
		back.transform.localScale = new Vector3 (0.7894887f, 0.6957625f, 1f);
		
		EnableDisable(confirm.gameObject, true);
		confirm.transform.localPosition = new Vector3 (-0.768f, 0.25f, 0f);
		
		EnableDisable(cancel.gameObject, true);
		cancel.transform.localPosition = new Vector3 (0f, 0.25f, 0f);
		
		EnableDisable(delete.gameObject, true);
		delete.transform.localPosition = new Vector3 (0.78f, 0.25f, 0f);
		
		EnableDisable (rotate.gameObject, false);
		EnableDisable (returnToStock.gameObject, false);
	}
	
	void MakePanelRotate() {
		back.transform.localScale = new Vector3 (0.94f, 0.6957625f, 1f);
		
		EnableDisable(confirm.gameObject, true);
		confirm.transform.localPosition = new Vector3 (-1.15f, 0.25f, 0f);
		
		EnableDisable(cancel.gameObject, true);
		cancel.transform.localPosition = new Vector3 (-0.375f, 0.25f, 0f);
		
		EnableDisable(rotate.gameObject, true);
		rotate.transform.localPosition = new Vector3 (0.375f, 0.25f, 0f);
		
		EnableDisable(delete.gameObject, true);
		delete.transform.localPosition = new Vector3 (1.15f, 0.25f, 0f);
		
		EnableDisable (returnToStock.gameObject, false);		
	}
	
	/// <summary>
	/// Returns true when the unit's "storage" entry has no "countonmap" key or that value is empty.
	/// Any non-empty count blocks the Automatic return-to-stock option.
	/// </summary>
	bool CanBePlacedToStock(Unit unit) {
		var canBe = false;
		JsonData dstDecorInfo = GameData.instance.jsonData["storage"][unit.unitData.sid];
		if (!dstDecorInfo.Keys.Contains("countonmap") || dstDecorInfo["countonmap"].ToString() == string.Empty) {
			canBe = true;
		}
		return canBe;
	}
	
	void EnableAll() {
		if(confirm!= null)
			EnableDisable(confirm.gameObject,true);
		if(cancel !=null)
			EnableDisable(cancel.gameObject,true);
		if(delete != null)
			EnableDisable(delete.gameObject, true);
		if(rotate != null)
			EnableDisable(rotate.gameObject, true);
	}
	
	void DisableAll() {
		if(confirm != null)
			EnableDisable(confirm.gameObject,false);
		if(cancel !=null)
			EnableDisable(cancel.gameObject,false);
		if(delete != null)
			EnableDisable(delete.gameObject, false);
		if(rotate != null)
			EnableDisable(rotate.gameObject, false);
	}
	
	/// <summary>
	/// Hides a button by switching off its SpriteRenderer and Collider. The GameObject stays
	/// active, so its scripts keep running.
	/// </summary>
	static void EnableDisable(GameObject go, bool enabled) {
		if (go == null)
			return;
		go.GetComponent<SpriteRenderer>().enabled = enabled;
		go.GetComponent<Collider>().enabled = enabled;
	}
	
	public void AttachToGO(Transform transform) {
		this.transform.parent = transform;
		this.transform.position = transform.position;
	}
	
	/// <summary>
	/// Sets the panel's local y to the highest sprite top under the given transform. It takes each
	/// sprite's bounds max y plus that renderer's local y, skips objects tagged "Cloud", and
	/// includes the root sprite's own top. For example, a root top of 1.2 and a child at y 0.5 with
	/// a top of 1.0 give 1.5.
	/// </summary>
	public void MoveToCenter(Transform transform) {
		var go = transform;
		if (go == null)
			return;
		var bgBounds = go.GetComponent<SpriteRenderer>().sprite.bounds;
		var max_y = bgBounds.max.y;
		var rendr = go.GetComponentsInChildren<SpriteRenderer>();
		var max = rendr.Where(spriteRenderer => spriteRenderer.gameObject.tag != "Cloud" && spriteRenderer.transform != go)
			.Select(spriteRenderer => new { spriteRenderer, spriteRenderer.sprite })
			.Where(a => a.sprite != null)
			.Select(a => (a.sprite.bounds.max.y + a.spriteRenderer.transform.localPosition.y)).Concat(new float[]{max_y}).Max();
		max_y = max;
		this.transform.localPosition = new Vector3 (0f, max_y, 0f);
	}
	
	/// <summary>
	/// Stores the Replace in ConfirmReplace's static field, which all buttons share. It then starts
	/// Check on each child flagged isConfirmButton. The coroutines run on this panel, so
	/// deactivating or destroying it stops them.
	/// </summary>
	public void StartCheckConfirmReplace(Replace rep) {
		var a = GetComponentsInChildren<ConfirmReplace>();
		ConfirmReplace.replace = rep;
		foreach (var cc in a.Where(cc => cc.isConfirmButton))
			StartCoroutine(cc.Check());
	}
	
	/// <summary>
	/// Unparents the panel, parks it at a fixed world position, and turns off the confirm tutorial
	/// text.
	/// </summary>
	public void DetachFromGO() {
		transform.parent = null;
		transform.position = new Vector2(100f, 100f);
		DuplicateController.instance.duplicateView.EnableDisableTutorialText(false, DuplicateView.TutorialTextType.Confirm);
	}
	
	void OnDestroy() {
		_instance = null;
	}
}
