/*
 * Lets the player lift a unit off an island grid, drag it over islands, and either drop it on new
 * cells or send it back, and also handles plain taps on units. A press starts a hold timer in
 * MouseDown, and the SetCanUp coroutine lifts the unit once the hold lasts liftTime. PickUnit and
 * Free then put it into replace mode, Update follows the pointer each frame, converts it to grid
 * cells and re-runs the placement checks, and Take ends the move by committing or restoring the
 * position. Shared state lives in singletons: RaycastThrow.activeUnitForReplace marks the unit
 * being moved, MainCameraController.replaceMode flags that a move is under way, and the island
 * grid cells record which units stand where. Units bought in the shop enter through
 * PrepareForConstruction with fromShop set, and are paid for in Take or destroyed when refused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CustomLogger;
using StateMachine;
using UnityEngine;

public class Replace : MonoBehaviour, IClickable {
	/// <summary>
	/// Raised through OnUnitPick with true from MouseDown and SetCanUp as a unit is taken for
	/// moving or duplicating, and with false from MouseUp and from Start for a shop unit.
	/// </summary>
	public delegate void replaceDelegate (bool up);

	/// <summary>
	/// Static, so one subscriber hears picks from every Replace; it starts with an empty handler so
	/// it can be raised without a null check.
	/// </summary>
	public static event replaceDelegate OnUnitPick = delegate (bool up) {};
	public event Action DeniedConfirmReplaceAction;
	public event Action SwitchToOtherUnit;

	public int id;

	/// <summary>
	/// When false, Free logs instead of attaching the confirm panel to this unit, but the panel is
	/// still initialised and centred on it.
	/// </summary>
	public bool showConfirmReplace = true;
	public bool cantBeRemoved = false;

	[Header("Автоматически убираются декоры")]
	public ReturnToStockMenuOptions returnToStockMenuOptions = ReturnToStockMenuOptions.Automatic;
	/// <summary>
	/// Hold time in seconds before a press lifts the unit; below 0.5 the shorter 0.1 s pre-wait is
	/// used, no fill circle is shown, and Update snaps the parent straight to the pointer.
	/// </summary>
	[SerializeField]
	private float liftTime = 0.5f;

	[Space(10)]
	public bool isWalker;
	/// <summary>
	/// Static units are not lifted by a long press; Start forces this for Resource units and
	/// PrepareForDuplicate sets it on copies.
	/// </summary>
	public bool isStatic = false;
	/// <summary>
	/// Local offset used to raise the sprite while lifted: y goes up and z goes down by this
	/// amount, and the same amount is undone when lowering.
	/// </summary>
	[SerializeField]
	private float ElevateShift = 0.2f;


	/// <summary>
	/// Price material id and amount, checked against the stock in DeniedConfirmReplace and charged
	/// in Take for shop units.
	/// </summary>
	[HideInInspector]
	public int priceWhat;
	[HideInInspector]
	public int priceCount;

	[HideInInspector]
	public bool canPlace;

	[HideInInspector]
	public bool isOverIsland;

	[HideInInspector]
	public bool isDrag;

	/// <summary>
	/// In Start this makes the lift state follow fromShop: shop units start lifted, others start
	/// with this component disabled. Take sets it again while this unit is still the active replace
	/// unit.
	/// </summary>
	[HideInInspector]
	public bool isStart = true;

	[HideInInspector]
	public bool duplicatedDecor = false;

	/// <summary>
	/// Marks a decor copy being laid by DuplicateController; Update stops the duplication on
	/// release, and MouseUp returns early for it.
	/// </summary>
	[HideInInspector]
	public bool isDuplicated = false;

	/// <summary>
	/// Blocked units cannot be lifted; a tap on them either hands off to the picked-unit logic or
	/// shows a floating text.
	/// </summary>
	[HideInInspector]
	public bool isBlocked;

	[HideInInspector]
	public string oldSortingLayerName;

	[HideInInspector]
	public Vector3 defaultUnitPos;

	/// <summary>
	/// Island whose grid the unit is checked against; it changes while dragging across islands, and
	/// Take restores _oldIsland when the drop is refused.
	/// </summary>
	[HideInInspector]
	public Island unitIsland;

	/// <summary>
	/// Grid cell saved by Free before the move, used by Take to put the unit back on refusal.
	/// </summary>
	public Vector2 oldPositionInGrid { get; private set; }

	/// <summary>
	/// Per-cell placement flags indexed relative to the anchor cell, so a footprint up to 18 by 18
	/// fits; HighlightForPlace passes them to UnitGrid.UpdateGrid.
	/// </summary>
	[HideInInspector]
	public bool[,] canPlaceArray = new bool[18, 18];

	[HideInInspector]
	public bool Highlighted = false;

	/// <summary>
	/// Setting true registers SetStatteToDefault with ConfirmReplace.AnyActionEvent and switches
	/// the translate state machine to FromShop; setting false unregisters it. Assigning the current
	/// value does nothing, and TileDecor units store the flag without any subscription.
	/// </summary>
	public bool fromShop {
		get {
			return _fromShop;
		}
		set {
			if (_fromShop == value) {
				return;
			}

			_fromShop = value;
			if (Is<TileDecor>(unit)) {
				return;
			}
			if (_fromShop) {
				ConfirmReplace.AnyActionEvent += SetStatteToDefault;
				FirstPlaceFromShop();
			} else {
				ConfirmReplace.AnyActionEvent -= SetStatteToDefault;
			}
		}
	}

	/// <summary>
	/// Keeps MainCameraController.CatchReplace pointing at this component while it is caught and
	/// clears it to null on release.
	/// </summary>
	public bool IsCatch {
		get {
			return _isCatch;
		}

		set {
			_isCatch = value;
			MainCameraController.CatchReplace = _isCatch ? this : null;
		}
	}

	public Unit unit {
		get {
			return _unit ?? (_unit = GetComponent<Unit>());
		}
		set {
			_unit = value;
		}
	}

	Walk walk {
		get {
			return _walk ?? (_walk = GetComponent<Walk>());
		}
		set {
			_walk = value;
		}
	}

	/// <summary>
	/// Cached shared material of the first sprite, captured before HighlightForPlace swaps in the
	/// outline material so the original can be put back.
	/// </summary>
	public Material BaseMaterial {
		get {
			return _baseMaterial ?? (_baseMaterial = UnitSprites.First().sharedMaterial);
		}
		private set {
			_baseMaterial = value;
		}
	}

	/// <summary>
	/// Writes go through to the Unit and then let RotateComponent re-check the facing.
	/// </summary>
	public int Rotation {
		get {
			return unit.rotation;
		}
		set {
			unit.rotation = value;
			RotateComponent.CheckRotate();
		}
	}

	/// <summary>
	/// Added to the unit's sprite sorting orders while dragging so it draws above the island, and
	/// subtracted again in Take.
	/// </summary>
	const int addSorting = 20000;
	MainCameraController _mainCameraController;
	SpriteRenderer[] _unitSprites;
	RaycastThrow _raycastThrow;
	UnitCellGrid _unitGrid;
	RotateUnit _rotateUnit;
	Transform thisTransform;
	Material _baseMaterial;
	Island _oldIsland;
	Unit _unit;
	Walk _walk;
	bool isPressed;
	bool _isCatch;
	bool _fromShop = false;
	Vector3 _oldPosition;
	Vector3 _defaultLocalPos;
	Vector2 _defaultLength;
	Vector2 _positionInGrid;
	Vector2 resortPositionInGrid;
	Vector2 unitIslandSize;
	Vector3 unitPosition;
	/// <summary>
	/// Tracks whether the raising tween has been applied; each raise or lower flips it so the two
	/// tweens stay paired.
	/// </summary>
	bool isElevated;
	/// <summary>
	/// While true, Update follows the pointer with raycasts and re-checks placement each frame.
	/// </summary>
	bool canUp;
	/// <summary>
	/// True while the unit is lifted in replace mode; MouseDown then grabs it at once instead of
	/// starting the hold timer.
	/// </summary>
	bool isUp;
	/// <summary>
	/// Blocks a second punch tween until the iTween oncomplete message reaches OnPunchComplete.
	/// </summary>
	bool canPunch = true;

	RaycastHit hit;
	Ray ray;
	Collider2D tempHit2D;
	Collider2D hit2D;
	Vector3 point;

	/// <summary>
	/// Screen offset between the press point and the unit's parent, captured in MouseDown and
	/// subtracted from later pointer positions so the unit keeps its grab offset.
	/// </summary>
	Vector3 translation;
	/// <summary>
	/// Seconds the press has lasted, accumulated in Update only while the component is enabled and
	/// pressed.
	/// </summary>
	float holdTime;

	/// <summary>
	/// Found lazily among the parent's children; the parent is the root object that moves across
	/// islands.
	/// </summary>
	public UnitCellGrid UnitGrid => _unitGrid ?? (_unitGrid = transform.parent.GetComponentInChildren<UnitCellGrid>());
	/// <summary>
	/// Also copied into the saved unit data, truncated to int, with the grid y stored as z; skipped
	/// while the unit or its data is missing.
	/// </summary>
	public Vector2 positionInGrid {
		get {
			return _positionInGrid;
		}
		set {
			_positionInGrid = value;
			if (unit == null || unit.unitData == null) {
				return;
			}
			unit.unitData.x = (int)_positionInGrid.x;
			unit.unitData.z = (int)_positionInGrid.y;
		}
	}

	/// <summary>
	/// Picks a cell up to 5 away on each axis (an int Range with max 6 excludes 6), clamped to
	/// 1..cells-1 and 1..rows-1; from (0,0) a draw of (-5,3) gives (1,3).
	/// </summary>
	public Vector2 GetRandomVector() {
		int x = Mathf.Clamp((int)positionInGrid.x + UnityEngine.Random.Range(-5, 6), 1, unitIsland.cells - 1);
		int y = Mathf.Clamp((int)positionInGrid.y + UnityEngine.Random.Range(-5, 6), 1, unitIsland.rows - 1);
		return new Vector2(x, y);
	}

	/// <summary>
	/// Re-collects the renderers, inactive ones included, whenever any cached one has been
	/// destroyed, so callers do not iterate dead entries.
	/// </summary>
	SpriteRenderer[] UnitSprites {
		get {
			if (_unitSprites == null || _unitSprites.Any(sprite => !sprite)) {
				_unitSprites = GetComponentsInChildren<SpriteRenderer>(true);
			}
			return _unitSprites;
		}
		set {
			_unitSprites = value;
		}
	}

	public RotateUnit RotateComponent {
		get {
			return _rotateUnit ?? (_rotateUnit = new RotateUnit(this));
		}
		set {
			_rotateUnit = value;
		}
	}

	/// <summary>
	/// Zero counts as not loaded, so the first read pulls the footprint from game data.
	/// </summary>
	Vector2 defaultLength {
		get {
			if (_defaultLength == Vector2.zero) {
				LoadGridLength();
			}
			return _defaultLength;
		}
		set {
			_defaultLength = value;
		}
	}

	/// <summary>
	/// Only takes a value while the stored one is still zero, so the first non-zero assignment
	/// sticks.
	/// </summary>
	Vector3 defaultLocalPos {
		get {
			return _defaultLocalPos;
		}
		set {
			if (_defaultLocalPos == Vector3.zero) {
				_defaultLocalPos = value;
			}
		}
	}

	RaycastThrow RaycastThrow {
		get {
			return _raycastThrow ?? (_raycastThrow = global::RaycastThrow.Instance);
		}
		set {
			_raycastThrow = value;
		}
	}

	MainCameraController MainCameraController {
		get {
			return _mainCameraController ?? (_mainCameraController = global::MainCameraController.instance);
		}
		set {
			_mainCameraController = value;
		}
	}

	#region Event functions

	void Start() {
		UnitSprites = GetComponentsInChildren<SpriteRenderer>(true);
		thisTransform = transform;
		unitPosition = defaultLocalPos = thisTransform.localPosition;
		holdTime = 0;

		// A shop unit starts lifted and raises OnUnitPick(false) unless it is a TileDecor; any
		// other unit disables this component so Update does no work until a press re-enables it.
		if (isStart) {
			isUp = fromShop;

			canUp = false;
			if (fromShop) {
				if (!Is<TileDecor>(unit)) {
					OnUnitPick(false);
				}
			} else {
				enabled = false;
			}
		}

		if (unit is Resource) {
			isStatic = true;
		}

		SubscribeForRotateObjects();
		// Rotation is first initialised here only for units already placed, and not for lanterns.
		if (!fromShop) {
			if (!(_unit as Lantern)) {
				RotateComponent.FirstInit();
			}
		}
	}


	/// <summary>
	/// Per-frame drag driver: counts hold time, ends the drag on release, moves a dragged unit to
	/// the grid cell under the pointer, and while canUp is set raycasts for the island below and
	/// re-checks placement.
	/// </summary>
	void Update() {
		// A duplicate copy ends duplication on the first release and turns itself off.
		if (isDuplicated && InputController.GetUp) {
			DuplicateController.instance.StopDuplicate();
			enabled = false;
			return;
		}

		if (isPressed) {
			if (isUp) {
				isDrag = true;
			}
			holdTime += Time.deltaTime;
		}

		if (InputController.GetUp && isUp) {
			canUp = false;
			isDrag = false;
			IsCatch = false;
		}

		// Runs before this frame's raycast, so it uses the point and island left by the previous
		// frame.
		if (isUp && isDrag && isOverIsland) {

			CalculatePosition();
		}

		if (!canUp) {
			return;
		}

		// World-layer raycast for the 3D point, then a Ground-layer overlap there to find the
		// island; without a hit, point keeps its last value.
		ray = Camera.main.ScreenPointToRay(InputController.InputPosition - translation);
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, (1 << LayerMask.NameToLayer("World")))) {
			point = hit.point;
		}

		tempHit2D = Physics2D.OverlapPoint(point, (1 << LayerMask.NameToLayer("Ground")));
		if (tempHit2D != null && tempHit2D.GetComponent<Island>().IsIslandAvailable()) {
			hit2D = tempHit2D;
			isOverIsland = true;
		} else {
			// Off any usable island the unit cannot be placed, and the rest of the frame is
			// skipped.
			isOverIsland = false;
			canPlace = false;
			return;
		}

		if (liftTime < 0.5f) {
			thisTransform.parent.position = point;
		}

		if (hit2D != null) {
			if (unitIsland == null || unitIsland.name != hit2D.name) {
				ReparentUnitToIsland();
			}
		}

		CheckPlace();
	}

	#endregion

	#region public Functions

	/// <summary>
	/// TileDecor units use the decor rules and all other units the unit rules; both refresh
	/// canPlace, canPlaceArray and the highlight.
	/// </summary>
	public void CheckPlace() {
		if (Is<TileDecor>(unit)) {
			CheckDecorPlace();
		} else {
			CheckUnitPlace();
		}
	}

	/// <summary>
	/// Puts the unit into replace mode: blocks the interface, lifts sorting, marks this unit as the
	/// active one, fades and raises it and sets up the confirm panel, then records the old cell and
	/// island and frees the cells a placed unit held. Duplicate copies skip the raise, panel set-up
	/// and rotate subscription; callers set unitIsland first.
	/// </summary>
	private void Free() {
		// block game interfaces
		InterfaceManager.instance.SwitchInterface(InterfaceState.None);
		// sorting order for drag
		AddSortingOrder(addSorting);
		// set that replace logic is disabled, because unit is dragged now
		RaycastThrow.activeUnitForReplace = gameObject;
		// set that replacing is started
		MainCameraController.replaceMode = true;
		// set unit color to semi-transparent
		MakeUnitTransparent(true);
		// view Confirm Replace Window
		thisTransform = transform;
		unitPosition = thisTransform.localPosition;
		if (!isDuplicated) {
			iTween.MoveTo(gameObject, iTween.Hash(
				"y", unitPosition.y + ElevateShift,
				"z", unitPosition.z - ElevateShift,
				"islocal", true,
				"time", 0.5f
			));
			isElevated = !isElevated;

			if (showConfirmReplace) {
				ConfirmReplacePanel.Instance.AttachToGO(thisTransform);
			} else {
				DebugLogger.Log(this, $"showConfirmReplace is FALSE", LogColor.Deny);
			}

			ConfirmReplacePanel.Instance.Initialization(gameObject);
		}
		ConfirmReplacePanel.Instance.MoveToCenter(thisTransform);
		// start call callback for placing button
		if (!isDuplicated) {
			ConfirmReplacePanel.Instance.StartCheckConfirmReplace(this);
			// Subscribe for Rotate button
			RotateComponent.Subscribe();
		}
		// subscribe resource to shifting
		if (Is<TileDecor>(unit) && ((TileDecor)unit).IsFirstPlaced) {
			((TileDecor)unit).Subscribe();
		}
		// set walk position
		if (isStart) {
			isUp = true;
			isDrag = true;
		}
		// Get old Position and Island
		oldPositionInGrid = positionInGrid;
		_oldPosition = thisTransform.parent.localPosition;
		//if no need to set unit to island - exit
		if (unitIsland == null && !fromShop) {
			return;
		}
		// save old island
		_oldIsland = unitIsland;
		// free old place on island
		if (!fromShop) {
			FreePlaceOnIsland();
		}

		CheckPlace();
		// update size of grid (for drag and drop items)
		UnitGrid.CreateGrid((int)unit.lengthXwidth.x, (int)unit.lengthXwidth.y);
		HighlightForPlace(true);
	}

	/// <summary>
	/// The outline material from MaterialManager is one shared instance, so each call re-points its
	/// textures at this unit's sprite sheet and tints it half-transparent green when canPlace, red
	/// otherwise. Passing false restores BaseMaterial on the first sprite only.
	/// </summary>
	public void HighlightForPlace(bool resourceLight) {
		UnitGrid.UpdateGrid(canPlaceArray);

		Material tempMaterial = MaterialManager.instance.outlineMaterial;

		tempMaterial.SetTexture("_MainTex", BaseMaterial.GetTexture("_MainTex"));
		tempMaterial.SetTexture("_AlphaMask", BaseMaterial.GetTexture("_AlphaMask"));
		tempMaterial.color = canPlace ? new Color(0f, 1f, 0f, 0.5f) : new Color(1f, 0f, 0f, 0.5f);

		UnitSprites.First().material = resourceLight ? tempMaterial : BaseMaterial;

		Highlighted = resourceLight;
	}

	/// <summary>
	/// Ends a move. A refused drop either destroys a shop or duplicate unit or restores the old
	/// island, cell and position; an accepted shop unit is paid for and registered, while a moved
	/// unit is saved. Sorting, walker state and grid cells are updated afterwards.
	/// </summary>
	public void Take(bool isDenied) {
		// dragging items stop
		AddSortingOrder(-addSorting);
		// dragging items stop
		UpdateSortOrder();
		// transparent replace item turns off
		HighlightForPlace(false);
		// object logic to replace unit
		enabled = false;
		// game interfaces unblocked
		InterfaceManager.instance.SwitchInterface(InterfaceState.Full);
		// grid replace turned off
		if (IsEndOfGrid()) {
			// Dropping on any of the four corner cells of the grid counts as a refusal.
			isDenied = true;
		}

		if (isElevated) {
			iTween.MoveTo(gameObject, iTween.Hash(
				"y", unitPosition.y,
				"z", unitPosition.z,
				"islocal", true,
				"time", 0.5f,
				"easetype", iTween.EaseType.easeOutElastic
			));
			isElevated = !isElevated;
		}

		//set unit new position on the target island
		if (!canPlace || isDenied) {
			// Destroying the parent removes the whole unit root; the stock has not been charged
			// yet at this point.
			if (fromShop || DuplicateController.instance.DuplicateStarted) {
				Destroy(thisTransform.parent.gameObject);
				return;
			} else {
				ParticleManager.instance.GenerateParticle(ParticleType.SmokePuff, thisTransform);
				// Restores the pre-move island, cell and position; unitIsland must be back before
				// TakePlaceOnIsland below re-marks the cells.
				thisTransform.parent.parent = _oldIsland.transform;
				unitIsland = _oldIsland;
				positionInGrid = oldPositionInGrid;
				thisTransform.parent.localPosition = _oldPosition;
			}
		}
		//add new unit to storage
		if (fromShop) {
			if (HelpManager.Instance.fingerSlideTip != null) {
				HelpManager.Instance.fingerSlideTip.UnHandle();
			}
			EnableAnimator(true);
			StatData stat = new StatData {
				StatType = StatisticType.objects,
				Controller = unit.type,
				Action = "buy",
				Sid = unit.sid
			};
			// Payment, quest progress and world registration happen here, after the drop is
			// accepted.
			Stock.instance.Take(priceWhat, priceCount, stat);
			QuestManager.instance.CheckAction(unit.type, "buy", unit.sid, 1);
			QuestManager.instance.CheckAction("conundrum", "storage", unit.sid, 1);
			QuestManager.instance.CheckAction(unit.type, "instance", unit.sid, 1);
			WorldManager.instance.AddNewUnit(unit);
			RaycastThrow.pickedUnit = gameObject;
			unit.AfterPurchase();
		} else {
			// move unit (not from shop)
			WorldManager.instance.UpdateUnit(unitIsland.islandName, unit);
			QuestManager.instance.CheckAction(unit.type, "move", unit.sid, 1);
		}

		// if there is no preview - reset preview status
		fromShop = false;

		//reset unit sorting order
		ChangeSortingOrderTake();
		ParticleSortOrder psc = GetComponentInChildren<ParticleSortOrder>();
		if (psc) {
			psc.SortOrder();
		}

		// set true walk settings
		if (isWalker) {
			walk.ClearNode();
			walk.walkCenter = positionInGrid;
			walk.walkStoped = false;
		}

		canPlace = false;
		isUp = false;
		UnitGrid.DeleteGrid();
		// Walkers standing on an accepted footprint are moved off it; placing a walker does not
		// push others.
		if (!isDenied && !isWalker) {
			CheckWalker();
		}
		// Marks the footprint cells as walls, then refreshes the island's path grid.
		TakePlaceOnIsland();
		unitIsland.UpdatePathGrid();
		// While this unit is still the active replace unit, isStart is set again so a later Free
		// marks it lifted and dragging.
		if (RaycastThrow.activeUnitForReplace == gameObject) {
			isStart = true;
			duplicatedDecor = true;
		}

		// Subscribe for Rotate button
		RotateComponent.Unsubscribe();
	}


	/// <summary>
	/// Press handler. Resource presses are forwarded outside replace mode, and a press on a
	/// placeable first-placed shop decor starts duplication instead. A lifted unit is grabbed at
	/// once; otherwise the hold timer starts through SetCanUp, or a blocked unit's cloud is
	/// clicked.
	/// </summary>
	public void MouseDown() {
		if (!isBlocked && !MainCameraController.replaceMode && Is<Resource>(unit)) {
			((Resource)unit).MouseDown();
		}

		if (fromShop && canPlace && Is<TileDecor>(unit) && ((TileDecor)unit).IsFirstPlaced) {
			isDuplicated = true;

			if (DuplicateController.instance.DuplicateStarted) {
				return;
			}

			DuplicateController.instance.StartDuplicate(this);
			OnUnitPick(true);
			return;
		}

		enabled = true;

		if (isUp && !isElevated) {
			iTween.MoveTo(gameObject, iTween.Hash(
				"y", unitPosition.y + ElevateShift,
				"z", unitPosition.z - ElevateShift,
				"islocal", true,
				"time", 0.5f
			));
			isElevated = !isElevated;
		}
		isPressed = true;
		if (isUp) {
			IsCatch = true;
			canUp = true;
			OnUnitPick(true);
			return;
		}

		holdTime = 0;

		if (!isStatic && !isBlocked && !MainCameraController.replaceMode && !WorldManager.instance.IsFriendWorld) {
			// Starting by name after stopping by name cancels an earlier timer, so only one lift
			// countdown runs.
			StopCoroutine("SetCanUp");
			StartCoroutine("SetCanUp");
		} else if (isBlocked && !isStatic && !MainCameraController.replaceMode && !WorldManager.instance.IsTreasureIslandWorld) {
			IslandCloudUnit islandCloud = GetComponent<IslandCloudUnit>();
			if (islandCloud != null) {
				islandCloud.Clicked();
			}
		}

		// Get mouse delta position from parent
		if (thisTransform != null && thisTransform.parent != null) {
			// Saved so PickUnit and Update place the unit relative to where it was grabbed rather
			// than centred on the pointer.
			translation = InputController.InputPosition - Camera.main.WorldToScreenPoint(thisTransform.parent.position);
		}
	}

	/// <summary>
	/// Release handler. A press of up to 0.2 s is a tap: on a blocked unit it either becomes the
	/// picked unit or shows a floating message; otherwise it ends another unit's move, makes this
	/// unit the active one when it can move, and plays its click feedback. Longer holds only settle
	/// a lifted unit.
	/// </summary>
	public void MouseUp() {
		isPressed = false;
		// Close window listener
		WindowManager.OnOpenFirstWindow -= CancelAction;

		if (!isBlocked && !isDrag && !MainCameraController.replaceMode && Is<Resource>(unit)) {
			((Resource)unit).Clicked();
			enabled = false;
		}

		if (WindowManager.instance.IsQueueEmpty()) {
			OnUnitPick(false);
		}

		if (isDuplicated) {
			return;
		}

		FilledCircle.instance.FinishFilled();
		if (!RaycastThrow.canEnter && !isUp) {
			return;
		}

		// A placeable lifted unit is lowered with a bounce and a smoke puff; it stays in replace
		// mode until confirmed.
		if (isUp && canPlace && isElevated) {
			iTween.MoveTo(gameObject, iTween.Hash(
				"y", unitPosition.y,
				"z", unitPosition.z,
				"islocal", true,
				"time", 0.5f,
				"easetype", iTween.EaseType.easeOutElastic
			));
			ParticleManager.instance.GenerateParticle(ParticleType.SmokePuff, thisTransform);
			isElevated = !isElevated;
		}

		// While a shop unit is being placed, taps on other units are ignored.
		if (TranslateObjectMachine.Instance.CurState == TranslateState.FromShop && RaycastThrow.activeUnitForReplace != gameObject) {
			return;
		}

		if (holdTime <= 0.2f) {
			
			if (isBlocked) {
				ray = Camera.main.ScreenPointToRay(InputController.InputPosition);
				if (Physics.Raycast(ray, out hit, Mathf.Infinity, (1 << LayerMask.NameToLayer("World")))) {
					point = hit.point;
				}

				tempHit2D = Physics2D.OverlapPoint(point, (1 << LayerMask.NameToLayer("Ground")));
				if (tempHit2D != null) {
					hit2D = tempHit2D;
				}

				// When the overlap finds nothing, hit2D keeps the island from an earlier hit.
				unitIsland = hit2D.GetComponent<Island>();
				
				// Only these world kinds let a blocked cloud unit end another unit's move and
				// become the picked unit; elsewhere a localized floating text is shown just left
				// of the tap point.
				if (WorldManager.instance.IsMainWorld || WorldManager.instance.IsAbandonedTown || WorldManager.instance.IsWinterfell || WorldManager.instance.IsWeather) {
					if (gameObject.GetComponent<IslandCloudUnit>()) {
						if (RaycastThrow.activeUnitForReplace != null) {
							RaycastThrow.activeUnitForReplace.GetComponent<Replace>().Take(false);
							MainCameraController.replaceMode = false;
							ConfirmReplacePanel.Instance.DetachFromGO();
						}
					}

					if (isBlocked) {
						RaycastThrow.pickedUnit = gameObject;
					} else {
						return;
					}
				} else {
					Color textColor = Colors.HexToColor("e1826dff");
					Vector3 pos = InputController.InputPosition;
					// A z of 10 gives ScreenToWorldPoint a depth in front of the camera; the delta
					// becomes the text position relative to this transform.
					pos.z = 10;
					Vector3 delta = Camera.main.ScreenToWorldPoint(pos) - thisTransform.position;
					Vector3 newPos = delta;
					GameObject hudObject = HUDText.CreateTextUnparent(Lang.localeDictionary["flash:1382952380333"],
						GetComponent<SpriteRenderer>().sortingOrder, newPos, thisTransform, true);
					hudObject.transform.localPosition -= new Vector3(5, 0, 0);
					HUDText.SetTextParams(hudObject, textColor, 0.03f);
				}
				return;
			}

			if (RaycastThrow.activeUnitForReplace != null) {
				Replace anotherReplace = RaycastThrow.activeUnitForReplace.GetComponentInChildren<Replace>();
				//check another unit logic
				GameObject anotherGO = RaycastThrow.activeUnitForReplace;
				if (anotherGO != gameObject) {
					// if another item in replace mode now
					if (anotherReplace.isUp) {
						///.. set ended status to it
						anotherReplace.OnSwitchToOtherUnit();
						// The other unit is notified first and then dropped with Take(false),
						// which commits or restores it by its own canPlace.
						anotherReplace.Take(false);

						RaycastThrow.activeUnitForReplace = null;
					}
					if (!isStatic && !isBlocked) {
						// set activeUnit logic
						RaycastThrow.activeUnitForReplace = gameObject;
						// stop walk for new instTarget
						if (isWalker) {
							walk.StopWalk();
						}

						// Already in replace mode, this unit moves straight into it through Free
						// instead of waiting for a long press.
						if (MainCameraController.replaceMode) {
							PrepareForConstruction(false);
						}
					} else {
						MainCameraController.replaceMode = false;
						ConfirmReplacePanel.Instance.DetachFromGO();
					}


				} else if (isWalker) {
					walk.StopWalk();
				}
			}

			RaycastThrow.pickedUnit = gameObject;

			if (!MainCameraController.replaceMode) {
				// get unit position calc island
				ray = Camera.main.ScreenPointToRay(InputController.InputPosition);
				if (Physics.Raycast(ray, out hit, Mathf.Infinity, (1 << LayerMask.NameToLayer("World")))) {
					point = hit.point;
				}

				tempHit2D = Physics2D.OverlapPoint(point, (1 << LayerMask.NameToLayer("Ground")));
				if (tempHit2D != null) {
					hit2D = tempHit2D;
				}

				ParticleManager.instance.GenerateParticle(ParticleType.LightAir, thisTransform);
				if (canPunch) {
					iTween.PunchScale(gameObject, iTween.Hash(
						"y", -0.2f,
						"time", 1f,
						"easetype", iTween.EaseType.easeOutElastic,
						"oncomplete",
						"OnPunchComplete"
					));
					canPunch = false;
				}
				// Resource clicks were already sent near the top of this method, so only other
				// units get Clicked here.
				if (!Is<Resource>(unit)) {
					unit.Clicked();
				}
			}
		}
		holdTime = 0;
	}

	#endregion

	#region Private Functions

	/// <summary>
	/// For each walker standing on the footprint, except a WalkenGolden that can walk, picks a
	/// reference cell and sends the walker to the spot FindEmptySpace returns. A walker with
	/// smaller depth uses the anchor cell shifted by random 0..5 amounts in one shared direction
	/// plus 3 on each axis; others use the far corner (xEnd, yEnd) with the same random shift.
	/// Example: anchor (4,4), sign +1, draws 2 and 5, smaller depth gives (9,12).
	/// </summary>
	private void CheckWalker() {
		int xEnd = (int)(positionInGrid.x + unit.lengthXwidth.x);
		int yEnd = (int)(positionInGrid.y + unit.lengthXwidth.y);
		for (int i = (int)positionInGrid.x; i < xEnd; i++) {
			for (int j = (int)positionInGrid.y; j < yEnd; j++) {
				List<Unit> objects = unitIsland.grid[i, j].obj;
				foreach (Unit obj in objects) {
					if (obj == null) {
						continue;
					}
					if (!obj.replace.isWalker || (obj is WalkenGolden && ((WalkenGolden)obj).canWalk)) {
						continue;
					}
					int objectDepth = obj.replace.CalculateUnitDepth();
					int unitDepth = CalculateUnitDepth();
					bool isInFront = objectDepth < unitDepth;
					UnityEngine.Vector2 refPos = isInFront ? positionInGrid : new Vector2(xEnd, yEnd);
					int sign = UnityEngine.Random.Range(0, 2);
					int signNext = sign == 0 ? -1 : 1;
					int x = (int)refPos.x + signNext * UnityEngine.Random.Range(0, 6);
					int y = (int)refPos.y + signNext * UnityEngine.Random.Range(0, 6);
					refPos = new Vector2(x, y);
					if (isInFront) {
						refPos = new UnityEngine.Vector2(refPos.x + 3, refPos.y + 3);
					}
					Walk objWalk = obj.replace.walk;
					Vector2 pos = objWalk.FindEmptySpace(isInFront, refPos);
					objWalk.StopWalk();
					objWalk.WalkToAndStay(pos);
				}
			}
		}
	}

	/// <summary>
	/// Long-press timer, active only in these four world kinds. With the default liftTime of 0.5 it
	/// waits 0.2 s, shows the fill circle if the press is still held, then waits 0.5 s more; the
	/// unit is lifted only if holdTime reached liftTime, input may enter and no window is queued,
	/// otherwise the component disables itself.
	/// </summary>
	private IEnumerator SetCanUp() {
		if (!WorldManager.instance.IsMainWorld && !WorldManager.instance.IsAbandonedTown && !WorldManager.instance.IsWinterfell && !WorldManager.instance.IsWeather) {
			yield break;
		}

		float waitTime = liftTime < 0.5f ? 0.1f : 0.2f;
		yield return new WaitForSeconds(waitTime);

		if (holdTime >= 0.2f && RaycastThrow.canEnter && liftTime >= 0.5f) {
			FilledCircle.instance.StartFilled(gameObject);
		}

		yield return new WaitForSeconds(liftTime);
		if (holdTime >= liftTime && RaycastThrow.canEnter && WindowManager.instance.IsQueueEmpty()) {
			//subscribe for cancel replace event
			WindowManager.OnOpenFirstWindow += CancelAction;
			OnUnitPick(true);
			PickUnit();
		} else {
			enabled = false;
		}
	}
	/// <summary>
	/// Opening a first window while a unit is lifted is treated as a release.
	/// </summary>
	private void CancelAction(Window wnd) {
		MouseUp();
	}

	/// <summary>
	/// Finds the island under the grab point, records its size, then runs Free and turns on pointer
	/// following.
	/// </summary>
	public void PickUnit() {
		if (isWalker) {
			walk.StopWalk();
		}

		ray = Camera.main.ScreenPointToRay(InputController.InputPosition - translation);
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, (1 << LayerMask.NameToLayer("World")))) {
			point = hit.point;
		}

		tempHit2D = Physics2D.OverlapPoint(point, (1 << LayerMask.NameToLayer("Ground")));
		if (tempHit2D != null) {
			hit2D = tempHit2D;
		}

		unitIsland = hit2D.GetComponent<Island>();
		// Stored negated because CalculatePosition clamps negative grid coordinates between this
		// value plus one and zero.
		unitIslandSize = new Vector2(-unitIsland.cells, -unitIsland.rows);

		//reparent unit object to main canvas for items dragging
		// reset sorting order for items dragging
		Free();


		canUp = true;
		IsCatch = true;
		FilledCircle.instance.FinishFilled();
		HighlightForPlace(true);
	}

	// unit color to semi-transparent
	private void MakeUnitTransparent(bool isTransparent) {
		foreach (SpriteRenderer sr in UnitSprites) {
			if (sr.transform.parent.name == "ConfirmReplaceBar") {
				continue;
			}
			// Alpha 135 of 255, roughly half opaque; sprites under the confirm bar keep their
			// colour.
			Color32 color = isTransparent ?
				new Color32(255, 255, 255, 135) :
				new Color32(255, 255, 255, 255);
			sr.color = color;
		}
	}

	// Free my (all objects) places on Island
	private void FreePlaceOnIsland() {
		// TileDecor units and walkers do not occupy cells, so they are skipped both here and in
		// TakePlaceOnIsland.
		if (Is<TileDecor>(unit) || isWalker) {
			return;
		}

		for (int i = (int)positionInGrid.x; i < positionInGrid.x + unit.lengthXwidth.x; i++) {
			for (int j = (int)positionInGrid.y; j < positionInGrid.y + unit.lengthXwidth.y; j++) {
				if (unitIsland.grid[i, j].obj.Contains(unit)) {
					unitIsland.grid[i, j].obj.Remove(unit);
				}
				unitIsland.grid[i, j].isWall = false;
			}
		}
	}

	// Take my (all objects) places on Island
	private void TakePlaceOnIsland() {
		if (Is<TileDecor>(unit) || isWalker) {
			return;
		}
		for (int i = (int)positionInGrid.x; i < positionInGrid.x + unit.lengthXwidth.x; i++) {
			for (int j = (int)positionInGrid.y; j < positionInGrid.y + unit.lengthXwidth.y; j++) {
				if (!unitIsland.grid[i, j].obj.Contains(unit)) {
					unitIsland.grid[i, j].obj.Add(unit);
				}
				unitIsland.grid[i, j].isWall = true;
			}
		}
	}

	/// <summary>
	/// Clears only the wall flags, leaves the unit lists as they are, and applies to every unit
	/// type.
	/// </summary>
	public void FreeAfterDelete() {
		for (int i = (int)positionInGrid.x; i < positionInGrid.x + unit.lengthXwidth.x; i++) {
			for (int j = (int)positionInGrid.y; j < positionInGrid.y + unit.lengthXwidth.y; j++) {
				unitIsland.grid[i, j].isWall = false;
			}
		}
	}

	private void OnPunchComplete() {
		canPunch = true;
	}

	/// <summary>
	/// Sorting depth from the anchor cell and footprint: the two corners sum to 2x + 2y +
	/// 2·length.x, so the result is 20·(x + y + length.x). Example: anchor (2,3), size (1,2) gives
	/// corners (0,5) and (3,4) and depth 120.
	/// </summary>
	public int CalculateUnitDepth() {
		Vector2 firstCornerPosition = new Vector2(positionInGrid.x - unit.lengthXwidth.y,
			positionInGrid.y + unit.lengthXwidth.y);

		Vector2 secondCornerPosition = new Vector2(positionInGrid.x + unit.lengthXwidth.x,
			positionInGrid.y + unit.lengthXwidth.x);

		return Convert.ToInt32((firstCornerPosition.x + secondCornerPosition.x +
			(firstCornerPosition.y + secondCornerPosition.y)) * 10);
	}

	/// <summary>
	/// Same formula for any unit at a given cell, without touching this component's state.
	/// </summary>
	public static int CalculateUnitDepth(Vector2 positionInGrid, Unit thisUnit) {
		Vector2 firstCornerPosition = new Vector2(positionInGrid.x - thisUnit.lengthXwidth.y,
			positionInGrid.y + thisUnit.lengthXwidth.y);

		Vector2 secondCornerPosition = new Vector2(positionInGrid.x + thisUnit.lengthXwidth.x,
			positionInGrid.y + thisUnit.lengthXwidth.x);

		return Convert.ToInt32((firstCornerPosition.x + secondCornerPosition.x + (
			firstCornerPosition.y + secondCornerPosition.y)) * 10);
	}

	/// <summary>
	/// Enters replace mode for the island under the current pointer. A shop unit is also flagged
	/// fromShop, which switches the translate state to FromShop, is caught and has its animator
	/// stopped before Free lifts it.
	/// </summary>
	public void PrepareForConstruction(bool isFromShop) {
		MainCameraController.replaceMode = true;
		ray = Camera.main.ScreenPointToRay(InputController.InputPosition);
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, (1 << LayerMask.NameToLayer("World")))) {
			point = hit.point;
		}

		tempHit2D = Physics2D.OverlapPoint(point, (1 << LayerMask.NameToLayer("Ground")));
		if (tempHit2D != null) {
			hit2D = tempHit2D;
		}
		if (hit2D != null) {
			unitIsland = hit2D.GetComponent<Island>();
			unitIslandSize = new Vector2(-unitIsland.cells, -unitIsland.rows);
		}
		if (isFromShop) {
			fromShop = true;
			// set that me is catched now
			IsCatch = true;
			// disable animation on drag
			EnableAnimator(false);
			HighlightForPlace(true);
		}

		Free();

		// set activeUnit logic
		RaycastThrow.activeUnitForReplace = gameObject;
	}

	/// <summary>
	/// Shifts sorting on the active child sprites except those tagged for the confirm bar;
	/// TileDecor units are left alone, matching the paired call in Take.
	/// </summary>
	private void AddSortingOrder(int addedOrder) {
		if (Is<TileDecor>(unit)) {
			return;
		}

		SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer sr in sprites.Where(sr => !sr.gameObject.CompareTag(ConfirmReplace.confirmReplaceTag))) {
			sr.sortingOrder += addedOrder;
		}
	}

	/// <summary>
	/// Sets a copy up on the given island as a static duplicate, so Free skips raising and panel
	/// set-up, then checks placement with the decor rules.
	/// </summary>
	public void PrepareForDuplicate(Island parentIsland) {
		isDuplicated = true;
		isStatic = true;
		unitIsland = parentIsland;
		unitIslandSize = new Vector2(-unitIsland.cells, -unitIsland.rows);
		Free();
		CheckDecorPlace();
	}

	// Function to Check what after affect after placing resource
	private void CheckUnitPlace() {
		int endX = (int)positionInGrid.x + (int)unit.lengthXwidth.x;
		int endY = (int)positionInGrid.y + (int)unit.lengthXwidth.y;
		canPlace = true;

		bool canPlaceResource = endX < unitIsland.grid.GetLength(0) && endY < unitIsland.grid.GetLength(1);
		if (canPlaceResource) {
			for (int i = (int)positionInGrid.x; i < positionInGrid.x + unit.lengthXwidth.x; i++) {
				for (int j = (int)positionInGrid.y; j < positionInGrid.y + unit.lengthXwidth.y; j++) {

					string zoneId = unitIsland.grid[i, j].zoneId.ToString();

					string sid = unitIsland.zoneManager.GetZoneSid(zoneId);

					bool isZoneClosed = unitIsland.zoneManager.GetCount() > 0 && !unitIsland.IsOpenZone(zoneId);
					bool isWall = unitIsland.grid[i, j].isWall;
					bool isDiffTerrainType = unitIsland.zoneManager.GetZoneStructure(sid).terrainType != unit.TerrainType;

					if (!isZoneClosed && !isWall && !isDiffTerrainType) {
						canPlaceArray[i - (int)positionInGrid.x, j - (int)positionInGrid.y] = true;
						continue;
					} else {
						canPlace = false;
						canPlaceArray[i - (int)positionInGrid.x, j - (int)positionInGrid.y] = false;
					}
				}
			}
		} else {
			canPlace = false;
		}

		HighlightForPlace(true);
	}

	// Function to Check empty spaces (without resources)
	bool IsEmptySpace(int i, int j) {

		List<Unit> objects = unitIsland.grid[i, j].obj;

		bool isEmptyFromUnits = objects.All(curUnit => curUnit == null);

		return unitIsland.grid[i, j].isWall && isEmptyFromUnits;
	}

	/// <summary>
	/// FieldTile units need the footprint inside cells by rows with no wall cells. Other decor
	/// cells are accepted when the zone is open and IsEmptySpace is false, that is when the cell is
	/// not a wall or still lists a unit.
	/// </summary>
	private void CheckDecorPlace() {
		canPlace = true;
		int endX = (int)positionInGrid.x + (int)unit.lengthXwidth.x;
		int endY = (int)positionInGrid.y + (int)unit.lengthXwidth.y;
		bool canPlaceDecor = endX < unitIsland.grid.GetLength(0) && endY < unitIsland.grid.GetLength(1);
		if (canPlaceDecor) {
			for (int i = (int)positionInGrid.x; i < positionInGrid.x + unit.lengthXwidth.x; i++) {
				for (int j = (int)positionInGrid.y; j < positionInGrid.y + unit.lengthXwidth.y; j++) {
					// DEV-32 rules
					if (i >= unitIsland.grid.GetLength(0)) {
						i = unitIsland.grid.GetLength(0) - 1;
					}
					if (j >= unitIsland.grid.GetLength(1)) {
						j = unitIsland.grid.GetLength(1) - 1;
					}
					if (Is<FieldTile>(unit)) {
						if ((positionInGrid.x + unit.lengthXwidth.x) > unitIsland.cells ||
							(positionInGrid.y + unit.lengthXwidth.y) > unitIsland.rows ||
							unitIsland.grid[i, j].isWall == true) {
							canPlace = false;
							break;
						}
						continue;
					}
					// is unit and empty space
					bool isEmptySpace = IsEmptySpace(i, j);

					// is open (not closed) zone
					bool isOpenGrid = unitIsland.IsThisGridIsOpen(i, j);

					if (isOpenGrid && !isEmptySpace) {
						canPlaceArray[i - (int)positionInGrid.x, j - (int)positionInGrid.y] = true;
					} else {
						canPlace = false;
						canPlaceArray[i - (int)positionInGrid.x, j - (int)positionInGrid.y] = false;
					}
				}
			}
		}

		HighlightForPlace(true);
	}

	/// <summary>
	/// Places the unit at a grid cell directly, reparenting the root under the new island when it
	/// changes or when no old island is known, then re-sorts its sprites by depth; TileDecor units
	/// only move.
	/// </summary>
	public void SetToPosition(Vector2 gridPosition, Island newUnitIsland) {
		thisTransform = thisTransform ?? transform;
		if (unitIsland != newUnitIsland || _oldIsland == null) {
			_oldIsland = unitIsland;
			unitIsland = newUnitIsland;
			transform.parent.parent = unitIsland.transform;
			unitIslandSize = new Vector2(-unitIsland.cells, -unitIsland.rows);
		}
		positionInGrid = gridPosition;

		// Isometric local offset for the cell; cell (3,5) gives (-0.44175, -0.969).
		thisTransform.parent.localPosition = ConvertToUnityDimention(gridPosition);

		//if is deko just end here
		if (Is<TileDecor>(unit)) {
			return;
		}

		//unit sorting order
		int previousOrder = UnitSprites[0].sortingOrder;

		foreach (SpriteRenderer sr in UnitSprites) {
			if (sr == null) {
				continue;
			}
			// Each sprite keeps its offset from the first sprite: orders 100 and 103 with depth
			// 120 become 120 and 123.
			int offset = sr.sortingOrder - previousOrder;
			int order = CalculateUnitDepth(); //не должны менять зону, потому до расчета в postition
			sr.sortingOrder = order + offset;
		}

		// update particles position too
		ParticleSortOrder psc = GetComponentInChildren<ParticleSortOrder>();
		if (psc) {
			psc.SortOrder();
		}
	}

	/// <summary>
	/// Closes the confirm step. A shop unit the stock cannot pay for is forced to refused and the
	/// purchase window for that material opens; the unit is then lowered, replace mode and the
	/// active unit are cleared, and Take commits or undoes the move.
	/// </summary>
	public void DeniedConfirmReplace(bool isDenied) {
		if (fromShop) {
			int count = priceCount;
			int what = priceWhat;

			bool countTest = Stock.instance.CheckMaterial(what, count);

			if (!countTest) {
				isDenied = true;
				WindowManager.instance.helper.OpenPurchaseWindow(what, WindowPriority.Normal);
			}
		}

		OnDeniedConfirmReplaceAction();

		if (isElevated) {
			iTween.MoveTo(gameObject, iTween.Hash(
				"y", unitPosition.y,
				"z", unitPosition.z,
				"islocal", true,
				"time", 0.5f
			));
			isElevated = !isElevated;
		}

		MainCameraController.replaceMode = false;
		RaycastThrow.activeUnitForReplace = null;
		Take(isDenied);
	}

	/// <summary>
	/// Clears replace mode first, then removes a placed unit from the world, releases a building's
	/// workers and destroys the root; any exception is logged and the rotate unsubscription still
	/// runs.
	/// </summary>
	public void DeleteUnit() {
		MainCameraController.replaceMode = false;
		RaycastThrow.activeUnitForReplace = null;
		try {
			if (!fromShop) {
				WorldManager.instance.DestroyUnit(this);
			}
			if (Is<Building>(unit)) {
				((Building)unit).DetachWorkers();
			}
			Destroy(thisTransform.parent.gameObject);
		} catch (Exception e) {
			DebugLogger.Log(this, $"Cant destroy object:{e.Message}", LogColor.Deny);
		}

		// Unsubscribe from Rotate button
		RotateComponent.Unsubscribe();
	}

	/// <summary>
	/// Decor rotation waits until all units are loaded, while other placed units register their
	/// footprint with the island grid; shop units do neither.
	/// </summary>
	private void SubscribeForRotateObjects() {
		if (fromShop) {
			return;
		}

		if (Is<Decor>(unit)) {
			//normal or bloced decors
			UnitsManager.instance.InvokedOnAllUnitsLoad += RotateComponent.FirstInit;
		} else if (unitIsland) {
			//any objects
			//Check saved grid full size (for placing on bounds of island)
			unitIsland.UnitPlaceToGrid(unit);
		}
	}

	// Get default length of object from json data
	private void LoadGridLength() {
		// Width and height come from the unit's storage entry in game data under area w and h;
		// units without an area entry count as 1 by 1.
		if (GameData.instance.jsonData["storage"][unit.sid].Keys.Contains("area")) {
			defaultLength = new Vector2(
				float.Parse(GameData.instance.jsonData["storage"][unit.sid]["area"]["w"].ToString()),
				float.Parse(GameData.instance.jsonData["storage"][unit.sid]["area"]["h"].ToString())
			);
		} else {
			defaultLength = Vector2.one;
		}
	}

	/// <summary>
	/// Lets other code raise the static OnUnitPick event, which only this class can invoke
	/// directly.
	/// </summary>
	public void OnUnitPickFunction(bool pick) {
		OnUnitPick(pick);
	}


	/// <summary>
	/// Moves the root under the island below the pointer and copies that island's sorting layer,
	/// read from its first child Unit's sprite, to the unit's sprites except the confirm bar and
	/// clouds.
	/// </summary>
	private void ReparentUnitToIsland() {
		thisTransform.parent.parent = hit2D.transform;
		unitIsland = hit2D.GetComponent<Island>();
		unitIslandSize = new Vector2(-unitIsland.cells, -unitIsland.rows);
		foreach (SpriteRenderer unitSprite in UnitSprites
			.Where(unitSprite => unitSprite != null)
			.Where(unitSprite => unitSprite.transform.parent.name != "ConfirmReplaceBar")
			.Where(unitSprite => !Cloud.CheckCloud(unitSprite))
		) {
			unitSprite.sortingLayerName = unitIsland
				.GetComponentInChildren<Unit>()
				.GetComponent<SpriteRenderer>()
				.sortingLayerName;
		}
		HighlightForPlace(true);
	}

	/// <summary>
	/// TileDecor units only reset their colour; others are re-sorted by depth.
	/// </summary>
	private void ChangeSortingOrderTake() {
		if (Is<TileDecor>(unit)) {
			((TileDecor)unit).ResetSpriteColor();
		} else {
			SetSortingOrder();
		}
	}

	/// <summary>
	/// Re-sorts only when the cell changed since the last re-sort, then remembers the cell.
	/// </summary>
	public void UpdateSortOrder() {
		if (Is<TileDecor>(unit)) {
			return;
		}

		if (resortPositionInGrid == positionInGrid) {
			return;
		}

		SetSortingOrder();

		ParticleSortOrder psc = GetComponentInChildren<ParticleSortOrder>();
		if (psc != null) {
			psc.SortOrder();
		}
		resortPositionInGrid = positionInGrid;
	}

	/// <summary>
	/// Also resets each sprite to white, which ends the transparency set in Free; offsets between
	/// sprites are kept as in SetToPosition.
	/// </summary>
	private void SetSortingOrder() {
		int previousOrder = UnitSprites.First().sortingOrder;
		foreach (SpriteRenderer sr in UnitSprites
			.Where(unitSprite => unitSprite != null)
			.Where(unitSprite => unitSprite.transform.parent.name != "ConfirmReplaceBar")) {
			sr.color = Color.white;
			int offset = sr.sortingOrder - previousOrder;
			int order = CalculateUnitDepth(); //не должны менять зону, потому до расчета в postition
			sr.sortingOrder = order + offset;
		}
	}

	public void SetFalseValues() {
		canUp = false;
		isOverIsland = false;
	}

	/// <summary>
	/// Grid to isometric local position using truncated absolute inputs: one step in x moves
	/// (+0.220875, -0.121125) and one step in y moves (-0.220875, -0.121125).
	/// </summary>
	private static Vector2 ConvertToUnityDimention(Vector2 position) {
		// v2.1
		float dX = ((int)Mathf.Abs(position.y) - (int)Mathf.Abs(position.x)) * 0.44175f / 2f;
		float dY = ((int)Mathf.Abs(position.y) + (int)Mathf.Abs(position.x)) * 0.24225f / 2f;

		return new Vector2(-dX, -dY);
	}

	/// <summary>
	/// Inverse of ConvertToUnityDimention: with the point made island-local, a and b come out as
	/// the negated grid y and x. Half the footprint plus CalculateNewOffset is added, so the anchor
	/// lands that many cells below the pointer's cell; each is then clamped to [-size + 1, 0] and
	/// made positive. Example: 18 cells and b of -25 clamps to -17, giving column 17.
	/// </summary>
	private void CalculatePosition() {
		if (hit2D != null && hit2D.transform != null) {
			point -= hit2D.transform.position;
		}

		// v2.1
		float a = point.y / 0.24225f + point.x / 0.44175f;
		float b = point.y / 0.24225f - point.x / 0.44175f;

		float x = unit.lengthXwidth.x / 2f;
		float y = unit.lengthXwidth.y / 2f;

		b += x + CalculateNewOffset();
		a += y + CalculateNewOffset();

		// clamp with island size
		b = Mathf.Abs(Mathf.Clamp(b, unitIslandSize.x + 1, 0));
		a = Mathf.Abs(Mathf.Clamp(a, unitIslandSize.y + 1, 0));

		positionInGrid = new Vector2((int)b, (int)a);

		// v2.1
		float dX = ((int)a - (int)b) * 0.44175f / 2f;
		float dY = ((int)a + (int)b) * 0.24225f / 2f;

		// The zone z offset is fetched only when the zone under the anchor changes and is reused
		// on other frames.
		int currentZoneId = unitIsland.GetUnitZoneId(positionInGrid);
		if (currentZoneId != prevZoneId) {
			prevZoneId = currentZoneId;
			zonePositionOffsetZ = unitIsland.zoneManager.GetZoneOffsetZ(currentZoneId);
		}

		thisTransform.parent.localPosition = new Vector3(-dX, -dY, zonePositionOffsetZ);
	}
	int prevZoneId;
	float zonePositionOffsetZ = 0f;

	/// <summary>
	/// Extra cell offset for dragging: screen size maps linearly from 10 in. to 1 and 4.2 in. to 4
	/// (7.1 in. gives 2.5), then camera z maps from that value at the maximum z to 1 at the minimum
	/// z.
	/// </summary>
	public float CalculateNewOffset(float addCoef = 0) {
		var value = linearInterpolation(10f, 4.2f, 1f, 4f, MainCameraController.screenInchFloat);
		value = linearInterpolation(
			MonoSingleton<CameraScale>.Instance.GetZ( CameraScale.GetCameraZ.GetZMax),
			MonoSingleton<CameraScale>.Instance.GetZ( CameraScale.GetCameraZ.GetZMin),
			value,
			1f,
			MonoSingleton<CameraScale>.Instance.GetZ( CameraScale.GetCameraZ.GetZCurrent)
		);
		return value;
	}

	/// <summary>
	/// Undoes FirstPlaceFromShop once the confirm panel reports any action: unsubscribes itself,
	/// returns the translate state to Default, and drops ConfirmReplace.Close from the window-open
	/// event if still registered.
	/// </summary>
	public void SetStatteToDefault() {
		ConfirmReplace.AnyActionEvent -= SetStatteToDefault;
		TranslateObjectMachine.Instance.SetState(TranslateState.Default);

		if (WindowManager.IsEventHandlerRegistered(ConfirmReplace.Close)) {
			WindowManager.OnOpenFirstWindow -= ConfirmReplace.Close;
		}
	}

	/// <summary>
	/// Forces a lifted but settled state with replace mode on and dragging and following off, drops
	/// the unit with a bounce and a smoke puff, then re-runs the placement rules, which may clear
	/// canPlace again.
	/// </summary>
	public void PlacetoIsland() {
		isUp = true;
		isElevated = false;
		isOverIsland = true;
		canPlace = true;
		isPressed = false;
		isDrag = false;
		canUp = false;
		IsCatch = false;
		MainCameraController.replaceMode = true;
		isStart = true;

		iTween.MoveTo(gameObject, iTween.Hash(
			"y", unitPosition.y,
			"z", unitPosition.z,
			"islocal", true,
			"time", 0.5f,
			"easetype", iTween.EaseType.easeOutElastic
		));
		ParticleManager.instance.GenerateParticle(ParticleType.SmokePuff, thisTransform, new Vector3());

		if (Is<TileDecor>(unit)) {
			CheckDecorPlace();
		} else {
			CheckUnitPlace();
		}
	}

	/// <summary>
	/// Straight line through (x0, y0) and (x1, y1) evaluated at x, without clamping, so inputs
	/// outside the range extrapolate.
	/// </summary>
	private static float linearInterpolation(float x0, float x1, float y0, float y1, float x) {
		float val = y0 + ((y1 - y0) / (x1 - x0)) * (x - x0);
		return val;
	}


	/// <summary>
	/// Faces the root left (negative x scale) by default or right, keeping its size, then corrects
	/// the cloud children.
	/// </summary>
	public static void ScaleX(Transform rootTransform, bool right = false) {
		int multiplier = right ? 1 : -1;
		Vector3 newScale = rootTransform.localScale;
		newScale.x = Mathf.Abs(newScale.x) * multiplier;
		rootTransform.localScale = newScale;
		ScaleXClouds(rootTransform);
	}

	/// <summary>
	/// Gives each direct child tagged Cloud or AnimalCloud the same x sign as the root, so the two
	/// flips cancel and the cloud keeps its unmirrored look; a root x scale of exactly 0 leaves
	/// them unchanged.
	/// </summary>
	public static void ScaleXClouds(Transform rootTransform) {
		const string cloudOpen = "Cloud";
		const string cloudOpenAnimal = "AnimalCloud";
		foreach (Transform subObject in rootTransform) {
			if (subObject.GetComponent<Cloud>() == null) {
				continue;
			}

			if (!subObject.tag.Equals(cloudOpen) && !subObject.tag.Equals(cloudOpenAnimal)) {
				continue;
			}

			Vector3 subObjectScale = subObject.transform.localScale;
			Vector3 newScale = new Vector3(Mathf.Abs(subObjectScale.x), subObjectScale.y, subObjectScale.z);
			if (rootTransform.localScale.x > 0) {
				subObject.transform.localScale = newScale;
			} else if (rootTransform.localScale.x < 0) {
				newScale.x *= -1;
				subObject.transform.localScale = newScale;
			}
		}
	}


	/// <summary>
	/// Closes the confirm panel when the first window opens, and passes through Default before
	/// FromShop so that state is entered from a known one.
	/// </summary>
	private static void FirstPlaceFromShop() {
		WindowManager.OnOpenFirstWindow += ConfirmReplace.Close;

		TranslateObjectMachine.Instance.SetState(TranslateState.Default);
		TranslateObjectMachine.Instance.SetState(TranslateState.FromShop);
	}

	/// <summary>
	/// Tests whether a copy fits at a cell: each footprint cell must be open and not a wall, and
	/// the first blocked cell makes the answer false.
	/// </summary>
	public static bool CheckPlaceForDuplicate(Replace replace, Vector2 positionInGrid) {
		Unit unit = replace.unit;
		Vector2 size = unit.lengthXwidth;

		Island unitIsland = replace.unitIsland;

		bool canDuplicate = true;

		int endX = (int)positionInGrid.x + (int)size.x;
		int endY = (int)positionInGrid.y + (int)size.y;
		bool canDuplicateResourceObj = endX < unitIsland.grid.GetLength(0) && endY < unitIsland.grid.GetLength(1);
		if (!canDuplicateResourceObj) {
			return true;
		}
		for (int i = (int)positionInGrid.x; i < positionInGrid.x + unit.lengthXwidth.x; i++) {
			for (int j = (int)positionInGrid.y; j < positionInGrid.y + unit.lengthXwidth.y; j++) {
				// DEV-32 rules
				if (i >= unitIsland.grid.GetLength(0)) {
					i = unitIsland.grid.GetLength(0) - 1;
				}
				if (j >= unitIsland.grid.GetLength(1)) {
					j = unitIsland.grid.GetLength(1) - 1;
				}

				bool isEmptySpace = !unitIsland.grid[i, j].isWall;

				bool isOpenGrid = unitIsland.IsThisGridIsOpen(i, j);

				if (isOpenGrid && isEmptySpace) {
					continue;
				}
				canDuplicate = false;
				break;
			}
		}
		return canDuplicate;
	}

	/// <summary>
	/// True only on the four corner cells: for an 18 by 18 grid, (0,17) and (17,0) qualify but
	/// (0,5) does not.
	/// </summary>
	bool IsEndOfGrid() {
		int endX = unitIsland.grid.GetLength(0) - 1;
		int endY = unitIsland.grid.GetLength(1) - 1;

		if ((int)positionInGrid.x == 0 || (int)positionInGrid.x == endX) {
			return (int)positionInGrid.y == 0 || (int)positionInGrid.y == endY;
		}

		return false;
	}

	// enable or disable Animator
	private void EnableAnimator(bool isEnabled) {
		if (Is<Resource>(unit) || Is<Decor>(unit)) {
			return;
		}
		Animator anim = GetComponent<Animator>();
		if (anim) {
			anim.enabled = isEnabled;
		}
	}

	/// <summary>
	/// Type test by cast; through Unity's null comparison a destroyed or missing unit counts as no
	/// match.
	/// </summary>
	public static bool Is<T>(UnityEngine.Object objectUnit) where T : Unit => (objectUnit as T) != null;
	#endregion

	#region Event invokers

	/// <summary>
	/// The handler is copied to a local first so an unsubscribe between the check and the call
	/// cannot leave it null.
	/// </summary>
	protected virtual void OnDeniedConfirmReplaceAction() {
		var handler = DeniedConfirmReplaceAction;
		if (handler != null) {
			handler();
		}
	}

	protected virtual void OnSwitchToOtherUnit() {
		var handler = SwitchToOtherUnit;
		if (handler != null) {
			handler();
		}
	}

	#endregion
}
