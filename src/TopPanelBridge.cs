/// <summary>
/// Picks which top panel singleton UIPanel points to for a world state: friend and treasure worlds
/// get their own panels, and every other state, listed or not, falls back to TopPanel.
/// </summary>
public static class TopPanelBridge {
	public static UserInterfacePanel UIPanel { get; private set; }

	public static void SwitchPanel(WorldState worldState) {
		switch (worldState) {
			case WorldState.NONE: 
			case WorldState.MAIN_WORLD:
			case WorldState.ABANDONED_TOWN:
			case WorldState.WINTERFELL:
			case WorldState.WEATHER:
			case WorldState.TUTORIAL:
				UIPanel = TopPanel.GetInstance();
				break;
			case WorldState.FRIEND_WORLD:
				UIPanel = TopPanelFriends.GetInstance();
				break;
			case WorldState.TREASURE_WORLD:
				UIPanel = TopPanelTreasure.GetInstance();
				break;
			default:
				UIPanel = TopPanel.GetInstance();
				break;			
		}
	}
}
