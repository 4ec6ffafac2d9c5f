/*
 * Implements a cloud over an island grid cell that fades and drifts away when its zone opens. Five
 * clicks, each within 1 s of the previous one, queue a territory help window.
 */
using System.Collections;
using UnityEngine;

public class IslandCloudUnit : Unit
{
	private Island unitIsland;

	private SpriteRenderer thisSpriteRenderer;

	private string zoneId;

	private int numberClicks;

	private bool _checkCoroutineStarted;

	private bool _sortingOrderRaised;

	private const float CHECK_WAIT_CLICK = 1f;

	public override void Clicked()
	{
		// Every click restarts the 1 s timer, so the count resets only after a full second without
		// clicks.
		if (_checkCoroutineStarted)
		{
			StopAllCoroutines();
			StartCoroutine(checkClick());
		}
		else
		{
			StartCoroutine(checkClick());
		}
		numberClicks++;
		if (numberClicks != 5)
		{
			return;
		}
		numberClicks = 0;
		WindowManager.instance.AddWindowToQueue<TerritoryHelpWindow>(WindowPriority.Normal, null);
	}

	public override void Unblock(string zoneId)
	{
		InitializeCloud();
		// Re-initialised first so zoneId matches the current cell; clouds in zone "0" clear when
		// any zone opens.
		if (this.zoneId == zoneId || this.zoneId == "0")
		{
			replace.unitIsland.OnZoneOpen -= Unblock;
			StartCoroutine(DisappearCoroutine());
		}
	}

	public override void AfterPurchase()
	{
		InitializeCloud();
	}

	public override void Start()
	{
		base.Start();
		InitializeCloud();
	}

	private void InitializeCloud()
	{
		unitIsland = replace.unitIsland;
		zoneId = unitIsland.grid[(int)replace.positionInGrid.x, (int)replace.positionInGrid.y].zoneId.ToString();
		thisSpriteRenderer = GetComponent<SpriteRenderer>();
		// Start, AfterPurchase and Unblock all call this method, so the flag limits the +3 sorting
		// order to one raise.
		if (!_sortingOrderRaised)
		{
			_sortingOrderRaised = true;
			thisSpriteRenderer.sortingOrder += 3;
		}
	}

	private IEnumerator DisappearCoroutine()
	{
		GetComponent<Collider>().enabled = false;
		float alpha = 1f;
		Color color = Color.white;
		Vector3 position = transform.localPosition;
		// Drifts left or right with equal chance.
		float direction = ((Random.Range(0, 1000) >= 500) ? 1 : (-1));
		while (thisSpriteRenderer.color.a > 0f)
		{
			thisSpriteRenderer.color = color;
			// Alpha falls by 0.5 per second while the cloud moves 1 unit per second, so the fade
			// takes about 2 s and covers about 2 units.
			alpha -= 0.5f * Time.deltaTime;
			position.x += direction * Time.deltaTime;
			transform.localPosition = position;
			color.a = alpha;
			yield return null;
		}
		UnityEngine.Object.Destroy(transform.parent.gameObject);
	}

	private IEnumerator checkClick()
	{
		_checkCoroutineStarted = true;
		yield return new WaitForSeconds(1f);
		_checkCoroutineStarted = false;
		numberClicks = 0;
	}
}
