/// <summary>
/// The top panel of a friend's world.
/// </summary>
public class TopPanelFriends : TopPanel
{
	private static TopPanelFriends _instance;

	public new static UserInterfacePanel GetInstance() {
		if (_instance == null) {
			_instance = FindObjectOfType<TopPanelFriends>();
		}

		return _instance;
	}
}
