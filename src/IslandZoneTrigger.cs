/*
 * Moves the main camera toward this trigger unless WorldManager reports weather, and in either
 * case opens the window of the assigned highlighter zone.
 */
using UnityEngine;

public class IslandZoneTrigger : MonoBehaviour {

	[SerializeField]
	string sid;
	[SerializeField]
	CSHighlighterController zoneObject;

	public void MoveToZone()
    {
		Vector3 pos = transform.position;
		if (!WorldManager.instance.IsWeather) {
			iTween.MoveTo (Camera.main.gameObject, iTween.Hash ("x", pos.x, "y", pos.y-4, "z", -10, "time", 2));
		}
		ClickOnZone (pos);
	}

    void ClickOnZone(Vector3 localPosition)
    {
        zoneObject.OpenZoneWindow();
	}
}
