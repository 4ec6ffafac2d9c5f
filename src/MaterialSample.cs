using UnityEngine;

/// <summary>
/// Cloud over a producing unit showing its product and the count waiting; a tap on it is a tap on
/// the unit.
/// </summary>
public class MaterialSample : Cloud {

	[SerializeField] private TextMesh countText;

	private Unit parentUnit;
	private int _count;

	public int count {
		get { return _count; }
		set {
			_count = value;
			countText.text = _count > 0 ? _count.ToString() : string.Empty;
		}
	}

	protected override void Start() {
		if (parentUnit == null) {
			parentUnit = GetComponentInParent<Unit>();
		}
		base.Start();
	}

	public void Initialization(Unit unit, string sid, int workTime) {
		parentUnit = unit;
		GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(sid);
		Particles.gameObject.SetActive(workTime <= 0);
	}

	public override void MouseUp() {
		if (MainCameraController.instance.replaceMode) {
			return;
		}

		RaycastThrow.Instance.pickedUnit = parentUnit.gameObject;
		parentUnit.Clicked();
	}

	public void Take() {
		Destroy(gameObject);
	}
}
