/*
 * A resource marker over a unit showing item sid. It stays hidden while leftTime counts down on
 * Timer ticks. After that it becomes visible and clickable, and clicks go to the sibling Unit. It
 * can fly away along a randomised three-point iTween path. StartTween instead sends the item to
 * its counter on the top panel and destroys it.
 */
using System.Collections;
using UnityEngine;

public class FeedSample : Cloud, IHandCaller {

	public Sprite[] stage;
	public int sid,count;
	public GameObject background;
	public Vector3 point;

	RaycastHit hit;
	Ray ray;
	public Vector3[] path;

	public Vector3 itemScale;
	Transform cam;
	Transform thisTransform;
	
	public int leftTime;
	public float time;
	
	public int GetSid {
		get { return sid; }
	}

	protected override void Start()
	{
		base.Start();
		thisTransform = transform;
		cam = Camera.main.transform;
	}
	
	/// <summary>
	/// Uses stage[1] as the background and loads the icon by sid. A time of zero or less completes
	/// immediately. Otherwise the marker is hidden and unclickable until the countdown ends.
	/// </summary>
	public void Initialization(int sid, int leftTime) {
		this.sid = sid;
		background.GetComponent<SpriteRenderer>().sprite = stage[1];
		GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(sid.ToString());
		time = 0f;
		this.leftTime = leftTime;
		if (leftTime <= 0) {
			CompleteProduct ();
			return;
		}
		GetComponent<Collider>().enabled = false;
		ShowHideMaterial(false);
		Timer.OnTick += Tick;
	}

	private void Tick() {
		if (this == null) {
			Timer.OnTick -= Tick;
			return;
		}
		if (leftTime > 0) {
			leftTime --;
		}
		else {
			CompleteProduct ();
		}
	}
	
	public void CompleteProduct() {
		leftTime = 0;
		Timer.OnTick -= Tick;
		GetComponent<Collider>().enabled = true;
		background.SetActive(false);
		Particles.gameObject.SetActive (true);
		ShowHideMaterial(true);
		StartCoroutine(PunchPosition());
	}
	
	/// <summary>
	/// Passes the call on only when the sibling Unit implements IHandCaller; otherwise it does
	/// nothing.
	/// </summary>
	public void TakeHand(int inSid) {
		var thisParent = transform.parent.GetComponentInChildren<Unit>();
		if (thisParent is IHandCaller) {
            ((IHandCaller)thisParent).TakeHand(inSid);
        }
	}

	public override void MouseUp() {
		if(MainCameraController.instance.replaceMode)
			return;
		base.MouseUp ();
		var unit = transform.parent.GetComponentInChildren<Unit>();
		RaycastThrow.Instance.pickedUnit = unit.gameObject;
		unit.Clicked();
	}

	
	public void Collect()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// Refuses to show while time remains, so only CompleteProduct or an expired countdown can
	/// reveal the marker. Hiding always works.
	/// </summary>
	public override void ShowHideMaterial(bool show) {
		if (leftTime > 0 && show)
			return;
		GetComponent<Collider>().enabled = show;
		background.GetComponent<SpriteRenderer>().enabled = show;
		GetComponent<SpriteRenderer>().enabled = show;
	}
	
	/// <summary>
	/// Only stores the value; the display is not updated.
	/// </summary>
	public void RefreshTime(int leftTime) {
		this.leftTime = leftTime;
	}

	/// <summary>
	/// Pushes the target 3 units further out on the side point.x is on (x 2 becomes 5, x -1 becomes
	/// -4). The middle waypoint is random between the start and the target. iTween sends "Destroy"
	/// when the move completes.
	/// </summary>
	public override void FlyAway()
	{
		if (point.x > 0)
		{
			point.x += 3f;
		}
		else
		{
			point.x -= 3f;
		}
		
		path = new Vector3[]{
			new Vector3(thisTransform.localPosition.x,thisTransform.localPosition.y,thisTransform.localPosition.z),
			new Vector3(Random.Range(thisTransform.localPosition.x,point.x),
			            Random.Range(thisTransform.localPosition.y,point.y),
			            thisTransform.localPosition.z),
			new Vector3(point.x,point.y,point.z)
		};

		iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "path", path, "movetopath", false,  "oncomplete", "Destroy", "time", 1));
		
	}

	/// <summary>
	/// The puff is sorted 5 below the item. Then every particle system under the item, including
	/// the puff, moves to "OverUILayer".
	/// </summary>
	private IEnumerator StartTween() {
		SubscribeOnInterface();
		var magicPuff = (GameObject)Instantiate(ParticleManager.instance.GetParticle(ParticleType.Misc), Vector3.zero, Quaternion.identity);
		magicPuff.transform.parent = transform;
		magicPuff.transform.localPosition = Vector3.zero;
		var partSyst = magicPuff.GetComponentsInChildren<ParticleSystem>();
		var sortingLayerName = transform.GetComponent<SpriteRenderer>().sortingLayerName;
		var sortingOrder = transform.GetComponent<SpriteRenderer>().sortingOrder;
		foreach (var part in partSyst) {
			part.GetComponent<Renderer>().sortingLayerName = sortingLayerName;
			part.GetComponent<Renderer>().sortingOrder = sortingOrder - 5;
		}
		partSyst = GetComponentsInChildren<ParticleSystem>();
		foreach (var part in partSyst) {
			part.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
		}
		GetComponent<SpriteRenderer>().sortingLayerName = "OverUILayer";
		yield return new WaitForSeconds(0.5f);
		// Projects the counter's screen pixel for sid onto the "World" layer. If the ray misses,
		// point keeps its previous value.
		Vector2 temp =  (Vector2)TopPanelBridge.UIPanel.GetPixelPosition(sid);
		ray = Camera.main.ScreenPointToRay((Vector3)temp);
		if (Physics.Raycast(ray, out hit, Mathf.Infinity,1 << LayerMask.NameToLayer("World"))) {
			point = hit.point;
		}
		// A temporary child of the camera converts the world point into camera-local space. The
		// item is reparented to the camera too, so it follows camera movement.
		var go = new GameObject();
		go.transform.position = point;
		cam = Camera.main.transform;
		thisTransform.parent = cam;
		go.transform.parent = cam;
		point = go.transform.localPosition;
		
		itemScale = Vector3.one;
		
		// The scale depends on the camera's distance: below 7 gives 0.7, from 7 up to 9 gives 0.9,
		// and 9 or more gives 1.25.
		var scaleZ = Mathf.Abs(cam.transform.localPosition.z);

		if (scaleZ < 7) { itemScale *= 0.7f; }
		else if (scaleZ >= 7 && scaleZ < 9) { itemScale *= 0.9f; }
		else if (scaleZ >= 9) { itemScale *= 1.25f; }
		
		Destroy(go);
		
		path = new Vector3[]{
			new Vector3(thisTransform.localPosition.x,thisTransform.localPosition.y,thisTransform.localPosition.z),
			new Vector3(Random.Range(thisTransform.localPosition.x, point.x-1f),
			            Random.Range(thisTransform.localPosition.y, point.y-1f),
			            thisTransform.localPosition.z),
			new Vector3(point.x,point.y,point.z)
		};

		iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "path", path, "movetopath", false, "time", 2));
		iTween.ScaleTo(gameObject,iTween.Hash("scale",itemScale,"time",4));
		// Destroyed after 2s, when the path ends, while the 4s scale tween is still running.
		Destroy(gameObject,2f);
	}

	/// <summary>
	/// Visibility changes only while the collider is enabled.
	/// </summary>
	public override void SetVisible(bool isVisible) {
		if (GetComponent<Collider>().enabled) {
			base.SetVisible(isVisible);
		}
	}
	
	protected override void Resize(float scale) {
		base.Resize(scale * 0.9f);
	}
	
	public void SetPos(GameObject parent) {
		var newPos = getTopOfSprite(parent, gameObject, CloudPos.BOTTOMCENTER);
		transform.localPosition = newPos;
	}
}
