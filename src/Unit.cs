/*
 * Base behaviour for units placed on the map. It keeps their saved values in UnitData behind
 * wrapper properties, and tracks a UnitState whose setter calls the UnitStateChangeState hook. It
 * also reads per-sid settings such as terrain and treasure from the storage section of GameData.
 * Start puts a unit into Initializing; the first StartWork only moves it to None, while later
 * calls send the unit to WorldManager. Subclasses override the empty virtual steps for production,
 * upgrades and windows, and this class builds notification and bonus markers above the sprite and
 * assembles the search filters used to find units by sid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using EventDrivenCore;
using LitJson;
using Observable;
using SearchUnit;
using UnityEngine;

public abstract class Unit : MonoBehaviour, IEventDrivenUnit
{
	private const float maxRadiusTween = 0.7f;
	/// <summary>
	/// Both events start with an empty handler, so they can be raised without a null check.
	/// </summary>
	public event EventHandler ClickEvent = (a, b) => { };
	public event EventHandler CollectEvent = (a, b) => { };

	public enum UnitState
	{
		None,
		Upgrade,
		Product,
		NeedCollect,
		Invader,
		Initializing
	}

	public enum UnitRotationState
	{
		Horizontal,
		Vertical
	}

	public Replace replace;
	public string sid;

	[HideInInspector] public string type;
	[HideInInspector] public int openProductLevel;
	[HideInInspector] public int maxLevel;
	[HideInInspector] public bool cantClick;
	[HideInInspector] public bool needCollect;
	[HideInInspector] public Vector2 lengthXwidth;
	[HideInInspector] public UnitFormulaIndexer formulaId;

	[SerializeField] protected UnitData _unitData;

	protected UnitState _unitState;

	private TerrainType terrainType;

	public UnitData unitData
	{
		get { return _unitData; }
		set
		{
			// A null assignment is ignored, and the previous data is kept.
			if (value == null)
				return;
			_unitData = value;
		}
	}

	public static string TryGetSid(string sid)
	{
		// The temporary worker sid is reported as the regular worker sid; every other sid passes
		// through unchanged.
		if (sid == WorkersModel.TempedWorker.ToString())
			sid = WorkersModel.Worker.ToString();
		return sid;
	}

	public int unitLevel
	{
		get { return _unitData.level; }
		set { _unitData.level = value; }
	}

	public int upgrade
	{
		get { return _unitData.upgrade; }
		set { _unitData.upgrade = value; }
	}

	public int crafted
	{
		get { return _unitData.crafted; }
		set { _unitData.crafted = value; }
	}

	public int capacity
	{
		get { return _unitData.capacity; }
		set { _unitData.capacity = value; }
	}

	public int rotation
	{
		get { return _unitData.rotation; }
		set { _unitData.rotation = value; }
	}

	public virtual UnitState unitState
	{
		get { return _unitState; }
		protected set
		{
			_unitState = value;
			UnitStateChangeState();
		}
	}

	protected virtual void UnitStateChangeState()
	{

    }

    public TerrainType TerrainType
    {
	    get
	    {
		    // Computed once and cached. Ground is the default when storage has no entry for the
		    // sid or no base key; otherwise the base string is parsed as a TerrainType name.
		    if (!terrainType.Equals(TerrainType.None)) return terrainType;

		    terrainType = TerrainType.Ground;

		    var setupData = GameData.instance.jsonData["storage"];

		    if(setupData.Keys==null||!setupData.Keys.Contains(sid)) return terrainType;
		    
		    var unitJson = setupData[sid];
		    if(unitJson.Keys==null||!unitJson.Keys.Contains("base")) return terrainType;
		    
		    terrainType = (TerrainType) Enum.Parse(typeof(TerrainType), GameData.instance.jsonData["storage"][sid]["base"].ToString());
		    return terrainType;
	    }
    }

    public virtual void Start()
	{
		// Destroy is deferred by Unity until after the current update loop, so the rest of Start
		// still runs for these sids.
		if (int.Parse(sid) >= 3331 && int.Parse(sid) <= 3336
		    || sid == "3351" || sid == "3352")
			Destroy(gameObject.transform.parent.gameObject);
		unitState = UnitState.Initializing;

		formulaId = new UnitFormulaIndexer(unitData);
	}

	public virtual void Clicked()
	{
		ClickEvent(this, EventArgs.Empty);
	}

	public virtual void OpenWindow()
	{
	}

	public virtual void Unblock(string zoneId)
	{
		// Fetches Replace on demand when the field was not set.
		if (replace == null)
		{
			try
			{
				replace = GetComponent<Replace>();
			}
			catch
			{
			}
		}

		string zoneIdOfUnit = replace.unitIsland.GetUnitMapId(replace.positionInGrid);

		// Only the opening of the unit's own zone, or a unit in zone "0", unblocks it; the unit
		// then stops listening to OnZoneOpen.
		if (zoneId != zoneIdOfUnit && zoneIdOfUnit != "0") return;

		replace.isBlocked = false;
		replace.unitIsland.OnZoneOpen -= Unblock;
	}

	public virtual void OnHelp(object param = null)
	{
		bool isVisible = GetViewportPos();
		if (!isVisible)
			return;
		MonoSingleton<CameraScale>.Instance.cameraControl.CenterToGameObject(gameObject, true);
	}

	/// <summary>
	/// Returns true when the unit lies outside the middle band of the viewport on either axis. For
	/// example, (0.8, 0.5) gives true and (0.5, 0.5) gives false, so OnHelp recenters only on units
	/// near the edges or off screen.
	/// </summary>
	private bool GetViewportPos()
	{
		Vector3 screenPos =
			Camera.main.WorldToViewportPoint(transform.position);
		
		if (screenPos.x > maxRadiusTween)
			return true;

		if (screenPos.x < 0.3f)
			return true;

		if (screenPos.y > maxRadiusTween)
			return true;

		if (screenPos.y < 0.3f)
			return true;

		return false;
	}

	public virtual void GuestClicked()
	{
		// With no guest action left, only the refusal window opens; a unit without a BonusItem
		// child also returns before any action is spent.
		if (!Stock.instance.CheckGuestAction())
		{
			WindowManager.instance.helper.OpenSimpleAndPurchaseWindows(WindowsID.StrollerNo, WindowPriority.Count);
			return;
		}

		BonusItem bonusItem = GetComponentInChildren<BonusItem>();

		if (bonusItem == null)
			return;

		var type = GameData.instance.jsonData["storage"][sid]["treasure"].ToString();
		var treasure = new Dictionary<int, int>(Treasures.instance.Generate(type, true, Treasures.TreasureType.SIMPLE));

		Stock.instance.MakeGuestAction();
		Stock.instance.AddAll(treasure);
		bonusItem.MakeBonus(treasure);
	}

	public virtual void Action(string paramsString)
	{
	}

	public virtual void Collect(bool isConstruct)
	{
		needCollect = false;
		CollectEvent(this, EventArgs.Empty);
	}

	public virtual void FinishWork()
	{
		// Only the Product and Upgrade states dispatch; any other state leaves finished work
		// unhandled here.
		switch (unitState)
		{
			case UnitState.Product:
				Product();
				break;
			case UnitState.Upgrade:
				Upgrade();
				break;
		}
	}

	protected virtual void Product()
	{
	}

	protected virtual void Upgrade()
	{
	}

	public virtual void StartWork(int upgrade, int crafted, string fid)
	{
		this.upgrade = upgrade;
		this.crafted = crafted;
		// The first call after Start only leaves Initializing, without syncing; later calls push
		// the unit's changed values to WorldManager under its island's name.
		if (unitState != UnitState.Initializing)
		{
			WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
		}
		else
		{
			unitState = UnitState.None;
		}
	}

	protected virtual void RefreshTime()
	{
	}

	public virtual void AfterPurchase()
	{
		StartCoroutine(WaitCloseWindows());
	}

	IEnumerator WaitCloseWindows()
	{
		yield return new WaitForSeconds(0.5f);
		// Waits half a second, then clicks only if the picked unit still has this sid and no
		// window is queued; the check compares sids, so another unit of the same kind also passes.
		if (RaycastThrow.Instance.pickedUnit.GetComponent<Unit>().sid != sid)
		{
			yield break;
		}

		if (WindowManager.instance.WindowsQueue.Count == 0)
		{
			Clicked();
		}
	}

	public virtual void CreateFriendBonus()
	{
		unitState = UnitState.NeedCollect;

		GameObject bonusItem = CreateBasicNotification(PrefabsManager.instance.bonusItem);

		string type = GameData.instance.jsonData["storage"][sid]["treasure"].ToString();

		var treasure = new Dictionary<int, int>(Treasures.instance.Generate(type, true, Treasures.TreasureType.SIMPLE));

		// Only the first treasure entry in enumeration order is used, because the loop breaks
		// after one pass.
		foreach (var comp in treasure)
		{
			var component = bonusItem.GetComponent<BonusItem>();
			if (component != null)
				component.Create(this, comp.Key);
			break;
		}
	}

	public virtual void CreateNotification(string type = "", int reqSid = 0)
	{
		HideNotification();
		type = type.ToLower();

		GameObject notificationObject = CreateBasicNotification(PrefabsManager.instance.notificationSample);

		NotificationSample notifierComp = notificationObject.GetComponent<NotificationSample>();

		if (notifierComp == null) return;

		switch (type)
		{
			case "bomb":
				notifierComp.MakeBombNotification();
				break;
			case "floors":
			case "castle":
				notifierComp.MakeHandNotification();
				break;
			case "lily":
				notifierComp.MakeLilyNotification();
				break;
			case "qboss":
				// For qboss, the item sprite is set only when reqSid is nonzero, and units tagged
				// QbossPirateGold hide the notification instead.
				if (reqSid != 0)
				{
					if (gameObject.tag != "QbossPirateGold")
						notifierComp.SetItemSprite(SpriteManager.instance.GetSprite(reqSid.ToString()));
					else
						notifierComp.gameObject.SetActive(false);
				}

				break;
			default:
				notifierComp.MakeBuildNotification();
				break;
		}

		notifierComp.SetPos(gameObject);
	}

	protected GameObject CreateBasicNotification(GameObject prefab)
	{
		SpriteRenderer mainRenderer = GetComponent<SpriteRenderer>();

		GameObject notificationObject = Instantiate(prefab);
		notificationObject.transform.parent = transform;

		// Sprite height in pixels is scaled by 0.009 and capped at 4.5: a 400 pixel sprite gives
		// 3.6, while a 600 pixel one gives 5.4, which is cut to 4.5.
		float posY = mainRenderer.sprite.rect.height * 0.01f * 0.9f;

		if (posY > 4.5f) posY = 4.5f;

		notificationObject.transform.localPosition = new Vector3(0, posY, 0);
		notificationObject.transform.localEulerAngles = Vector3.zero;

		SpriteRenderer[] spriteRenderers = notificationObject.GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer sRender in spriteRenderers.Where(sprite => !Cloud.CheckCloud(sprite)))
		{
			sRender.sortingLayerName = mainRenderer.sortingLayerName;
			// Adds the unit's order plus 2 to each child's own order, so the marker draws over the
			// unit and keeps its inner layering; for example, 10 and 1 give 13. Cloud renderers
			// are left untouched.
			sRender.sortingOrder = mainRenderer.sortingOrder + sRender.sortingOrder + 2;
		}

		return notificationObject;
	}

	public virtual void HideNotification()
	{
		// Unity's overloaded equality makes this true for a destroyed unit, so a late call does
		// nothing.
		if (this == null) return;

		NotificationSample notifierSample = GetComponentInChildren<NotificationSample>();

		if (notifierSample != null)
			Destroy(notifierSample.gameObject);
	}

	protected virtual void OnDestroy()
	{
	}

	public virtual void CheckForDuplicate()
	{
	}

	/// <summary>
	/// Builds the cell just past the footprint: horizontal adds the length to x, and vertical
	/// subtracts the width from y. For example, position (5, 5) with lengthXwidth (2, 3) gives (7,
	/// 5) or (5, 2).
	/// </summary>
	bool CheckPlace()
	{
		Vector2 pos = replace.positionInGrid;
		var newPos = new Vector2(pos.x, pos.y);
		switch (RotationState)
		{
			case UnitRotationState.Horizontal:
				newPos.x = pos.x + lengthXwidth.x;
				break;
			case UnitRotationState.Vertical:
				newPos.y = pos.y - lengthXwidth.y;
				break;
		}

		return Replace.CheckPlaceForDuplicate(replace, newPos);
	}

	public UnitRotationState RotationState
	{
		get
		{
			// A Replace.Rotation of 1 counts as Horizontal; any other value, including -1, counts
			// as Vertical.
			return (UnitRotationState) (replace.Rotation == 1 ? UnitRotationState.Horizontal : UnitRotationState.Vertical);
		}
	}

	public virtual bool CheckRecipe(string targetsid = "")
	{
		return true;
	}

	public virtual SearchUnitModule.UnitSearchResult FindUnit(List<int> sids, bool needCollect, string targetSid = "")
	{
		SearchUnitModule.findUnitArg[] argBuffer;
		int index;

		// Filters are passed in this order: FREE, COLLECTED, BUSY, UNFINISHED without needCollect,
		// or COLLECTED, BUSY, FREE with it. The index marks the last slot, which always receives
		// BLOCKED.
		if (!needCollect)
		{
			argBuffer = new SearchUnitModule.findUnitArg[5]
			{
				new SearchUnitModule.findUnitArg
				{
					argEnum = SearchUnitModule.findUnitEnum.FREE,
					addArg = null,
					del = null
				},
				new SearchUnitModule.findUnitArg
				{
					argEnum = SearchUnitModule.findUnitEnum.COLLECTED,
					addArg = null,
					del = null
				},
				new SearchUnitModule.findUnitArg
				{
					argEnum = SearchUnitModule.findUnitEnum.BUSY,
					addArg = null,
					del = null
				},
				new SearchUnitModule.findUnitArg
				{
					argEnum = SearchUnitModule.findUnitEnum.UNFINISHED,
					addArg = null,
					del = null
				},
				null,
			};

			index = 4;
		}
		else
		{
			argBuffer = new SearchUnitModule.findUnitArg[4]
			{
				new SearchUnitModule.findUnitArg
				{
					argEnum = SearchUnitModule.findUnitEnum.COLLECTED,
					addArg = null,
					del = null
				},
				new SearchUnitModule.findUnitArg
				{
					argEnum = SearchUnitModule.findUnitEnum.BUSY,
					addArg = null,
					del = null
				},
				new SearchUnitModule.findUnitArg
				{
					argEnum = SearchUnitModule.findUnitEnum.FREE,
					addArg = null,
					del = null
				},
				null,
			};
			index = 3;
		}

		argBuffer[index] = new SearchUnitModule.findUnitArg
		{
			argEnum = SearchUnitModule.findUnitEnum.BLOCKED,
			addArg = null,
			del = null
		};

		SearchUnitModule.UnitSearchResult unit = SearchUnitModule.Instance.ChooseUnitBySids(sids, argBuffer, string.Empty);
		return unit;
	}
	
	/// <summary>
	/// Builds the same filter arrays as FindUnit and searches with them in the same way.
	/// </summary>
	public virtual SearchUnitModule.UnitSearchResult NewFindUnit(List<int> sids, bool needCollect, string targetSid = "", OnHelpParameterNew helpParam=null)
	{
		SearchUnitModule.findUnitArg[] argBuffer;
		int index;

		if (!needCollect)
		{
			argBuffer = new SearchUnitModule.findUnitArg[5]
			{
				new SearchUnitModule.findUnitArg
				{
					argEnum = SearchUnitModule.findUnitEnum.FREE,
					addArg = null,
					del = null
				},
				new SearchUnitModule.findUnitArg
				{
					argEnum = SearchUnitModule.findUnitEnum.COLLECTED,
					addArg = null,
					del = null
				},
				new SearchUnitModule.findUnitArg
				{
					argEnum = SearchUnitModule.findUnitEnum.BUSY,
					addArg = null,
					del = null
				},
				new SearchUnitModule.findUnitArg
				{
					argEnum = SearchUnitModule.findUnitEnum.UNFINISHED,
					addArg = null,
					del = null
				},
				null,
			};

			index = 4;
		}
		else
		{
			argBuffer = new SearchUnitModule.findUnitArg[4]
			{
				new SearchUnitModule.findUnitArg
				{
					argEnum = SearchUnitModule.findUnitEnum.COLLECTED,
					addArg = null,
					del = null
				},
				new SearchUnitModule.findUnitArg
				{
					argEnum = SearchUnitModule.findUnitEnum.BUSY,
					addArg = null,
					del = null
				},
				new SearchUnitModule.findUnitArg
				{
					argEnum = SearchUnitModule.findUnitEnum.FREE,
					addArg = null,
					del = null
				},
				null,
			};
			index = 3;
		}

		argBuffer[index] = new SearchUnitModule.findUnitArg
		{
			argEnum = SearchUnitModule.findUnitEnum.BLOCKED,
			addArg = null,
			del = null
		};
	
		SearchUnitModule.UnitSearchResult unit = SearchUnitModule.Instance.ChooseUnitBySids(sids, argBuffer, string.Empty);
		return unit;
	}

	public void Push(PushTriggers pushType)
	{
		switch (pushType)
		{
			case PushTriggers.None:
				break;
			case PushTriggers.StartProduct:
				GlobalObservable.Instance.Notify(this, UnitEventType.StartProduct);
				break;
			case PushTriggers.FinishProduct:
				GlobalObservable.Instance.Notify(this, UnitEventType.FinishProduct);
				break;
			default:
				// Any trigger other than the three listed throws.
				throw new ArgumentOutOfRangeException("pushType", pushType, null);
		}
	}

	public enum UnitCratedType
	{
		Recipe,
		Single,
		Mining,
		None
	}

	public virtual UnitCratedType GetCraftedType()
	{
		return UnitCratedType.Single;
	}

	public virtual void DeleteUnit()
	{
		// Only units implementing IProduct announce FinishProduct on deletion; others do nothing
		// here.
		if (!(this is IProduct))
			return;

		Push(PushTriggers.FinishProduct);
	}

	public void SubscribeTimer(bool subscribeNow, Timer.timerDelegate tick)
	{
		// Checks registration first, so repeated calls never add the same tick handler twice or
		// try to remove one that is absent.
		if (subscribeNow)
		{
			if (!Timer.IsEventHandlerRegistered(tick))
				Timer.OnTick += tick;
		}
		else
		{
			if (Timer.IsEventHandlerRegistered(tick))
				Timer.OnTick -= tick;
		}
	}
}
