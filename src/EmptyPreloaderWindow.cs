/*
 * A window that closes and destroys itself once the unit pool reports all units loaded.
 */
using UnityEngine;

public class EmptyPreloaderWindow : Window
{
	private void Awake()
	{
		UnitPool.OnAllUnitsLoad += CloseWindow;
	}

	void CloseWindow()
	{
		CloseWindow(false);
		UnitPool.OnAllUnitsLoad -= CloseWindow;
		Destroy(gameObject);
	}
}
