/*
 * Event arguments that carry which cloud button was pressed.
 */
using System;
using UnityEngine;

public class CloudArgs : EventArgs {

	public enum cloudButton {
		CONSTRUCTCONFIRM,
		NULL
	}
	public cloudButton buttonID { get; set; }
}
