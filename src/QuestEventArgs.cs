/*
 * Event payload with a quest id, flattened mission progress and an optional object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestEventArgs : EventArgs
{
	public string QuestID { get; set; }

	public Dictionary<string, int> missionData { get; set; }

	public GameObject Item { get; set; }
}
