/*
 * Start copies QuestSids into quest_sids, one key per distinct sid. WaitForWindow queues a
 * low-priority QuestWindow with the given id as "questId".
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestWindowController : TipController
{
	public string ID;
	public string[] QuestSids;
	private Dictionary<string, string> quest_sids;

	void Start()
	{
		quest_sids = new Dictionary<string, string>(QuestSids.Length);
		// The filter runs lazily as items are added, so duplicates are skipped: {"a","b","a"}
		// yields two keys.
		foreach (var sid in QuestSids.Where(sid => !quest_sids.ContainsKey(sid)))
			quest_sids.Add(sid, sid);
	}

	public override void Handle(object param = null, string sid = "")
	{
	}

	void WaitForWindow(string id)
	{
		Hashtable hs = new Hashtable();
		hs.Add("questId", id);
		WindowManager.instance.AddWindowToQueue<QuestWindow>(WindowPriority.Low, hs);
	}
}
