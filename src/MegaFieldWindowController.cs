/*
 * A window subclass that adds nothing beyond an empty constructor calling the base.
 */
using UnityEngine;

public class MegaFieldWindowController : Window
{
	public MegaFieldWindowController()
		: base()
	{
	}
}
