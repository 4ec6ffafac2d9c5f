/// <summary>
/// The top panel of a treasure island.
/// </summary>
public class TopPanelTreasure : TopPanel
{
	private static TopPanelTreasure _instance;

	public new static UserInterfacePanel GetInstance() {
		if (_instance == null) {
			_instance = FindObjectOfType<TopPanelTreasure>();
		}

		return _instance;
	}
}
