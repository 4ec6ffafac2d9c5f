/*
 * Implements a lantern that an iTween tween moves from a spawner-chosen start point toward an end
 * point. When the tween completes, or after a click collects the lantern, it starts again from a
 * new point. Collecting first checks every required material and stops at the first shortfall to
 * open its purchase window. Otherwise it takes all required materials, adds fixed outputs and a
 * generated treasure, and reports an achievement and a quest action.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class Lantern : Unit
{
	public string treasure;

	private int speed;

	private float delay;

	private GameObject parent;

	private JsonData unitInfo;

	private SpriteRenderer spriteRenderer;

	public override void Start()
	{
		unitInfo = GameData.instance.jsonData["storage"][sid];
		type = unitInfo["type"].ToString().ToLower();
		parent = base.gameObject.transform.parent.gameObject;
		spriteRenderer = GetComponentInChildren<SpriteRenderer>();
		Initialization(LanternSpawner.instance.lanternSpeed, LanternSpawner.instance.lanternDelay);
	}

	public void Initialization(int speed, int delay)
	{
		this.speed = speed;
		// A spawner delay of 4 gives a random start delay from 2 to 6 s.
		this.delay = Random.Range(delay * 0.5f, delay * 1.5f);
		Vector3 positionToSpawn = LanternSpawner.instance.GetPositionToSpawn();
		StartMove(positionToSpawn, LanternSpawner.instance.GetPostionToMove(positionToSpawn));
	}

	public void StartMove(Vector3 from, Vector3 to)
	{
		parent.transform.localPosition = from;
		// Flips when the lantern moves right or straight up and down, that is when to.x >= from.x.
		spriteRenderer.flipX = !(to.x < from.x);
		// On completion iTween calls Respawn on this object, so the lantern keeps flying without
		// any click.
		iTween.MoveTo(base.gameObject.transform.parent.gameObject, iTween.Hash("position", to, "speed", speed, "easetype", iTween.EaseType.linear, "oncomplete", "Respawn", "oncompletetarget", base.gameObject, "delay", delay));
	}

	public override void Clicked()
	{
		Collect(isConstruct: false);
	}

	public override void Collect(bool isConstruct)
	{
		// Two passes: the first checks every material before any is taken, so a shortfall takes
		// nothing.
		if (GameData.instance.jsonData["storage"][sid].Keys.Contains("require") && GameData.instance.jsonData["storage"][sid]["require"] != null)
		{
			foreach (string key in GameData.instance.jsonData["storage"][sid]["require"].Keys)
			{
				if (Stock.instance.GetMaterialCount(int.Parse(key)) < int.Parse(GameData.instance.jsonData["storage"][sid]["require"][key].ToString()))
				{
					WindowManager.instance.helper.OpenPurchaseWindow(int.Parse(key), WindowPriority.Normal, null);
					return;
				}
			}
			foreach (string key2 in GameData.instance.jsonData["storage"][sid]["require"].Keys)
			{
				Stock.instance.Take(int.Parse(key2), int.Parse(GameData.instance.jsonData["storage"][sid]["require"][key2].ToString()), null);
			}
		}
		if (GameData.instance.jsonData["storage"][sid].Keys.Contains("outs") && GameData.instance.jsonData["storage"][sid]["outs"] != null)
		{
			Dictionary<int, int> outs = new Dictionary<int, int>();
			foreach (string key3 in GameData.instance.jsonData["storage"][sid]["outs"].Keys)
			{
				int materialSid = int.Parse(key3);
				int amount = int.Parse(GameData.instance.jsonData["storage"][sid]["outs"][key3].ToString());
				outs.Add(materialSid, amount);
				Stock.instance.Add(materialSid, amount);
			}
			Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(outs, base.transform.position, true));
		}
		AchivementManager.instance.CheckAction("gift", "light", 0, 1);
		// ToJson wraps a string value in quotes; the trim strips them before Generate reads the
		// spec.
		treasure = GameData.instance.jsonData["storage"][sid]["treasure"].ToJson().Trim('"');
		Dictionary<int, int> generated = new Dictionary<int, int>(Treasures.instance.Generate(treasure, false, Treasures.TreasureType.SIMPLE));
		Stock.instance.AddAll(generated);
		Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(generated, base.transform.position, true));
		QuestManager.instance.CheckAction("gift", "light", sid, 1);
		Respawn();
	}

	private void Respawn()
	{
		// Collect can interrupt a flight, so the running tween is stopped before a new one starts.
		iTween.Stop(parent);
		Vector3 positionToSpawn = LanternSpawner.instance.GetPositionToSpawn();
		Vector3 postionToMove = LanternSpawner.instance.GetPostionToMove(positionToSpawn);
		StartMove(positionToSpawn, postionToMove);
	}
}
