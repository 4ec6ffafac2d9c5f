/*
 * A cloud above a unit that shows a production countdown and then the finished item.
 * Initialization sets the item sprite and the remaining time from a finish timestamp; while time
 * remains, it subscribes Tick to Timer.OnTick. Tick moves the progress bar forward once per tick
 * until CompleteProduct hides the bar and backing, shows particles and starts the inherited punch
 * animation. CompleteProduct, Collect and Take unsubscribe Tick. Clicks and hand calls are
 * forwarded to the parent unit, while StartTween and FlyAway move the cloud along three-point
 * iTween paths.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Sample : Cloud, IHandCaller {

	public int count;
	public Vector3 point;
	private RaycastHit hit;
	private Ray ray;
	public Vector3[] path;
	public Vector3 itemScale;

	private Transform camera;

	public ProgressBar progressBar;
	public GameObject background;
	public GameObject text;
	private TextMesh textMesh;

	public SpriteRenderer itemSprite;
	public Sprite productWaitBacking;
	public Sprite productReadyBacking;
	public Sprite[] stage;

	private Unit parentUnit;
	private TweenPosition _tweenPosition;

	int sid;
	public int GetSid
	{
		set { sid = value; }
		get { return sid; }
	}
	public int leftTime;
	private float allTime;

	private SampleType sampleType;

	protected override void Start() {
		if (parentUnit == null) {
			parentUnit = GetComponentInParent<Unit>();
		}
		base.Start();
		camera = Camera.main.transform;
		_tweenPosition = GetComponentInChildren<TweenPosition>();
	}

	/// <summary>
	/// E.g. start 1000, finish 1100 and now 1040 give leftTime 60 and allTime 100, so the first
	/// Tick shows 0.4. A finishTime already passed completes at once, without subscribing.
	/// </summary>
	public void Initialization(Unit unit, int sid, SampleType sampleType, int startTime = 0, int finishTime = 0) {
		this.sampleType = sampleType;
		this.sid = sid;
		this.leftTime = finishTime - UnixTime.instance.GetNowTime();
		this.allTime = finishTime - startTime;
        parentUnit = unit;
		background.GetComponent<SpriteRenderer>().sprite = productReadyBacking;

		GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(this.sid.ToString());
		progressBar.SwitchBar(true);
        if (leftTime <= 0)
        {
            CompleteProduct();
        }
        else
        {
            Timer.OnTick += Tick;
        }
	}

	/// <summary>
	/// Progress is set before the decrement, so the last counting tick shows 1 - 1/allTime and
	/// completion comes one tick after leftTime reaches zero.
	/// </summary>
	void Tick()
    {
        if (leftTime > 0)
        {
            SetProgress(1f - (float)leftTime / allTime);
            leftTime--;
        }
        else
        {
            CompleteProduct();
        }
	}

	/// <summary>
	/// Hands the call to the IHandCaller component on the parent unit.
	/// </summary>
	public void TakeHand(int inSid)
	{
		parentUnit.GetComponent<IHandCaller>().TakeHand(inSid);
	}

	public void CompleteProduct() {
		leftTime = 0;
		Timer.OnTick -= Tick;
		if (background != null) {
			background.SetActive(false);
		}

		if (progressBar != null) {
			progressBar.SwitchBar(false);
		}

		Particles.gameObject.SetActive(true);
		ShowHideMaterial(true);
		StartCoroutine(PunchPosition());
	}

	/// <summary>
	/// Does nothing in replace mode; otherwise marks the parent unit as the picked object before
	/// calling its Clicked handler.
	/// </summary>
	public override void MouseUp() {
		if (MainCameraController.instance.replaceMode) {
			return;
		}

		base.MouseUp();
		RaycastThrow.Instance.pickedUnit = parentUnit.gameObject;
		parentUnit.Clicked();
	}

	public void Collect()
	{
		Timer.OnTick -= Tick;
		Destroy(gameObject);
	}

	private void SetProgress(float progress) {
		var normalized = Mathf.Clamp01(progress);
		progressBar.SetProgress(normalized);
	}

	public override void ShowHideMaterial(bool show) {
		background.GetComponent<SpriteRenderer>().enabled = show;
		GetComponent<SpriteRenderer>().enabled = show;
	}

	/// <summary>
	/// Only resets the countdown and bar; it neither completes the product nor resubscribes Tick,
	/// so a zero leftTime completes on the next Tick only if Tick is still subscribed.
	/// </summary>
	public void RefreshTime(int leftTime) {
		this.leftTime = leftTime;
		float progress = 1 - (float)leftTime / allTime;
		progressBar.SetProgress(progress);
	}

	/// <summary>
	/// Moves the target 3 units further from zero on x, then flies in local space from the start,
	/// through a random point between start and target, to the target, with iTween's oncomplete set
	/// to "Destroy".
	/// </summary>
	public override void FlyAway() {
		if (point.x > 0) {
			point.x += 3;
		} else {
			point.x -= 3;
		}

		path = new Vector3[] {
			new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z),
			new Vector3(Random.Range(transform.localPosition.x, point.x),
				Random.Range(transform.localPosition.y, point.y), transform.localPosition.z),
			new Vector3(point.x, point.y, point.z)
		};

		iTween.MoveTo(gameObject,
			iTween.Hash("islocal", true, "path", path, "movetopath", false, "oncomplete", "Destroy", "time", 1));
	}

	/// <summary>
	/// Fly-to-panel animation: the puff particles sit five orders below the item on its layer, and
	/// the item and its own particles move to OverUILayer. After half a second the item flies
	/// toward the world point under the top panel's pixel position for sid.
	/// </summary>
	IEnumerator StartTween() {
		SubscribeOnInterface();

		//Particles (MagicPuff)
		GameObject magicPuff = Instantiate(ParticleManager.instance.GetParticle(ParticleType.Misc), Vector3.zero,
			Quaternion.identity) as GameObject;
		magicPuff.transform.parent = transform;
		magicPuff.transform.localPosition = Vector3.zero;

		ParticleSystem[] partSyst = magicPuff.GetComponentsInChildren<ParticleSystem>();
		string layerName = transform.transform.GetComponent<SpriteRenderer>().sortingLayerName;
		int sortEntNum = transform.transform.GetComponent<SpriteRenderer>().sortingOrder;
		foreach (var item in partSyst) {
			item.GetComponent<Renderer>().sortingLayerName = layerName;
			item.GetComponent<Renderer>().sortingOrder = sortEntNum - 5;
		}

		partSyst = GetComponentsInChildren<ParticleSystem>();
		foreach (var item in partSyst) {
			item.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
		}

		GetComponent<SpriteRenderer>().sortingLayerName = "OverUILayer";

		yield return new WaitForSeconds(0.5f);

        Vector2 temp = (Vector2)TopPanelBridge.UIPanel.GetPixelPosition(sid);
		ray = Camera.main.ScreenPointToRay(temp);
		// Raycasts from that screen position against the World layer only; on a miss, point keeps
		// its earlier value.
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("World"))) {
			point = hit.point;
		}

		GameObject point1 = new GameObject();
		point1.transform.position = point;

		// Parenting both the item and the temporary marker to the camera turns the target into
		// camera-local coordinates, so the local-space path moves with the camera.
		transform.parent = camera;
		point1.transform.parent = camera;
		point = point1.transform.localPosition;

		itemScale = Vector3.one;
		// Scale depends on camera distance: below 7 gives 0.7, from 7 up to 9 gives 0.9, and 9 or
		// more gives 1.25; e.g. a z of -8 gives 0.9.
		float scaleZ = Mathf.Abs(camera.transform.localPosition.z);
		if (scaleZ < 7f)
			itemScale *= 0.7f;
		else if (scaleZ >= 7f && scaleZ < 9f)
			itemScale *= 0.9f;
		else if (scaleZ >= 9f)
			itemScale *= 1.25f;

		Destroy(point1);

		path = new Vector3[] {
			new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z),
			new Vector3(Random.Range(transform.localPosition.x, point.x - 1f), Random.Range(transform.localPosition.y, point.y - 1f),
				transform.localPosition.z),
			new Vector3(point.x, point.y, point.z)
		};

		iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "path", path, "movetopath", false, "time", 2));
		iTween.ScaleTo(gameObject, iTween.Hash("scale", itemScale, "time", 4));
		// Destroyed after 2 seconds, when the move ends, so the 4-second scale tween never
		// finishes.
		Destroy(gameObject, 2);
	}

	/// <summary>
	/// Draws this cloud at 90 percent of the scale passed in.
	/// </summary>
	protected override void Resize(float scale) {
		base.Resize(scale * 0.9f);
	}

	public void SetPos(GameObject parent) {
		Vector3 pos = getTopOfSprite(parent, gameObject, CloudPos.BOTTOMCENTER);
		transform.localPosition = pos;
	}

	public void PlayCompleteAnimation() {
		StartCoroutine(MissionCompleteAnimation());
	}

	/// <summary>
	/// Tints the particles and plays the position tween one second later; two seconds after that it
	/// sets the other tint and resets the tween.
	/// </summary>
	IEnumerator MissionCompleteAnimation() {
		Particles.startColor = new Color32(129, 255, 208, 255);
		yield return new WaitForSeconds(1);
		_tweenPosition.PlayForward();
		yield return new WaitForSeconds(2);
		Particles.startColor = new Color32(255, 114, 82, 255);
		_tweenPosition.ResetToBeginning();
	}

	public void Take() {
		Timer.OnTick -= Tick;
		Destroy(gameObject);
	}
}
