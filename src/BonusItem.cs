/*
 * A material icon shown over a unit: clicks on it count as clicks on that unit, and MakeBonus
 * passes a reward map to Treasures to spawn at the icon's position before destroying the icon.
 */
using System.Collections.Generic;
using UnityEngine;


public class BonusItem : Cloud
{
	private Unit parentUnit;

	public Dictionary<int, int> sidAndCount;

	private void Awake()
	{
		Particles.gameObject.SetActive(true);

		sidAndCount = new Dictionary<int, int>();
	}

	protected override void Start()
	{
		base.Start();
		StartCoroutine(PunchPosition());
	}

	public void Create(Unit unit, int materialSid)
	{
		GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(materialSid.ToString());

		parentUnit = unit;
	}

	public override void MouseUp()
	{
		RaycastThrow.Instance.pickedUnit = parentUnit.gameObject;
		parentUnit.Clicked();
	}

	public void MakeBonus(Dictionary<int, int> bonus)
	{
		Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(bonus, transform.position, true));
		// The coroutine runs on Treasures.instance, so destroying this object right after does not
		// stop it.
		Destroy(gameObject);
	}

	public void SetPos(GameObject parent)
	{
		Vector3 bottomCenter = Cloud.getTopOfSprite(parent, gameObject, Cloud.CloudPos.BOTTOMCENTER);
		transform.localPosition = bottomCenter;
	}
}
