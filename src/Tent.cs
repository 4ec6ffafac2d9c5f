/*
 * Opens the ship window on click or help, except in a friend's world.
 */
using UnityEngine;

public class Tent : Unit
{
	public override void OnHelp(object param)
	{
		base.OnHelp(param);
		Clicked();
	}

	public override void Clicked()
	{
		if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
			return;
		
		WindowManager.instance.AddWindowToQueue<ShipWindow>(WindowPriority.Normal);
	}
}
