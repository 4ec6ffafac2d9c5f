/// <summary>
/// Keeps the sid of the item a help hint is about while the player travels to the territory
/// where it can be found.
/// </summary>
public class HelpBuffer {

	private static HelpBuffer _instance;

	public static HelpBuffer Instance {
		get {
			if (_instance == null) {
				_instance = new HelpBuffer();
			}
			return _instance;
		}
	}

	public string Sid { get; set; }

	private HelpBuffer() {
	}

	public void Clear() {
		Sid = null;
	}
}
