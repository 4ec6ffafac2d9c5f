using UnityEngine;
using UnityEngine.UI;

public class MegaFieldWindow : Window
{
	public MegaFieldWindow()
		: base()
	{
	}
}
