/*
 * Carries the string ID sent with TipsController.TipEvent.
 */
using System;

public class TipEventArgs : EventArgs {
	public string ID { get; set; }
}
