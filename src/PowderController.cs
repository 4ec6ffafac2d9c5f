using UnityEngine;

/// <summary>
/// Treasure-island HUD counter of the dynamite left in stock.
/// </summary>
public class PowderController : MonoBehaviour {

	private static PowderController _instance;

	public static PowderController instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<PowderController>();
			}
			return _instance;
		}
	}

	[SerializeField] private UILabel counterLabel;

	private void Start() {
		UpdateCounterLabel();
	}

	public void UpdateCounterLabel() {
		counterLabel.text = Stock.instance.GetMaterialCount(Sid.Dynamite).ToString();
	}
}
