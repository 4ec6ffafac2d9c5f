/*
 * Spawns NGUI drop items for a reward, animates them along a configured curve, and destroys itself
 * once every item is gone. CreateSpawner builds a hidden UI object under the top panel; optional
 * SetAnimation overrides come next, then a GenerateTreasure overload instantiates the items and
 * starts PlayAnimation. Any setting left unset falls back to the AnimationData for the curve type.
 * The last item to finish fires OnAnimationEnd, while closing a window or calling AbortAnimation
 * stops the coroutines and moves straight to FinishSpawnerWork.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CustomLogger;

public class UITreasure : MonoBehaviour {
	List<GameObject> dropItems;

	/// <summary>
	/// Collects one finish callback per item; it runs once when the last item stops and is then
	/// reset to a no-op.
	/// </summary>
	Action OnAnimationEnd = delegate() { };
	/// <summary>
	/// A null value means the caller did not set it, and SetAnimation(AnimationData) fills it from
	/// the curve defaults.
	/// </summary>
	CurveType? _type;
	TreasureDropSide? _dropSide;
	Vector2? _targerXRange;
	float _itemWidth;
	float? _lifetime;
	float? _force;
	float? _delay;
	bool? _haveBorders;

	/// <summary>
	/// Number of items still moving; PlayItemAnimation decrements it and AbortAnimation checks it.
	/// </summary>
	int _animatedItemsCount;

	/// <summary>
	/// generate UITreasure spawner
	/// </summary>
	public void GenerateTreasure<ItemType>(Dictionary<int, int> reward) where ItemType : IUIDropItem {
		gameObject.name = "Treasure Spawner <" + typeof(ItemType) + ">";
		var itemPrefab = GetPrefab<ItemType>();
		if (!itemPrefab) return;
		dropItems = reward
		.Select(itemPair => InstantiateObject<ItemType>(gameObject, itemPrefab, itemPair.Key, itemPair.Value))
		.Where(newObject => newObject).ToList();

		// Closing any window aborts the animation; FinishSpawnerWork unsubscribes.
		WindowManager.OnCloseWindow += AbortAnimation;
		StartCoroutine(PlayAnimation());
	}

	/// <summary>
	/// Shows "+count" once, then spawns CountReducedDrop(count) items of amount 1 each instead of
	/// one item per unit.
	/// </summary>
	public void GenerateTreasure<ItemType>(int sid, int count = 1) where ItemType : IUIDropItem {
		gameObject.name = "Treasure Spawner <" + typeof(ItemType) + ">";
		var itemPrefab = GetPrefab<ItemType>();
		if (!itemPrefab) return;

		StartCoroutine(HUDText.PutTextOnGUIFlyUp("+" + count, transform));

		dropItems = new List<GameObject>();

		var iterationsCount = CountReducedDrop(count);

		for (int i = 0; i < iterationsCount; i++)
		{
			dropItems.Add(InstantiateObject<ItemType>(gameObject, itemPrefab, sid, 1));
		}

		WindowManager.OnCloseWindow += AbortAnimation;
		StartCoroutine(PlayAnimation());
	}

	IEnumerator PlayAnimation() {
		_type = _type ?? CurveType.Default;
		AnimationData animationSettings = GetAnimationSettings(_type.Value);

		// Aborts if no settings exist, if any setting is still null after defaults, or if there is
		// nothing to animate.
		if (animationSettings == null ||
			!SetAnimation(animationSettings) ||
			dropItems.Count <= 0) {
			AbortAnimation();
			yield break;
		}

		// Item width is only needed for bouncing off the screen edges.
		if (_haveBorders == true) _itemWidth = dropItems.First(item => item != null).GetComponentInChildren<UIWidget>().width;

		AnimationCurve curve = animationSettings.curve;

		foreach (GameObject item in dropItems) {
			_animatedItemsCount++;
			OnAnimationEnd += () => item.GetComponent<IUIDropItem>().OnBasicAnimationFinish();
			StartCoroutine(PlayItemAnimation(item.transform, curve));
			// Staggers item starts by the delay setting.
			yield return new WaitForSeconds(_delay.Value);
		}
	}

	/// <summary>
	/// Horizontal progress is timer/lifetime*force, capped at 1, with force easing toward 1 over
	/// the lifetime. With force 2 and lifetime 1, progress is 0.75 at half time and reaches 1 at
	/// the end.
	/// </summary>
	IEnumerator PlayItemAnimation(Transform itemTransform, AnimationCurve curve) {
		float lastKeyXPosition = curve.keys.Last().time;
		float basicXPosition = curve.keys.First().time;
		float targetXPosition = lastKeyXPosition + UnityEngine.Random.Range(_targerXRange.Value.x, _targerXRange.Value.y);
		float previousXPos = basicXPosition;
		int moveDirection = GetDropSide();
		float currentForce = _force.Value;
		float timer = 0f;

		while (timer <= _lifetime.Value) {
			float curveValue = Mathf.Min(timer / _lifetime.Value * currentForce, 1);
			float xPosOnCurve = Mathf.Lerp(basicXPosition, targetXPosition, curveValue);

			// X moves by the change in position, so flipping moveDirection at an edge continues
			// from the current spot instead of jumping.
			float xPos = itemTransform.localPosition.x + (xPosOnCurve - previousXPos) * moveDirection;
			float yPos = curve.Evaluate(curveValue * lastKeyXPosition);
			itemTransform.localPosition = new Vector3(xPos, yPos, itemTransform.localPosition.z);
			previousXPos = xPosOnCurve;

			// Reverses direction when either half-width edge leaves the screen.
			if (_haveBorders.Value && NeedChangeSide(itemTransform.position, _itemWidth)) moveDirection *= -1;

			timer += Time.deltaTime;
			currentForce = Mathf.Lerp(_force.Value, 1, timer / _lifetime.Value);
			yield return null;
		}

		_animatedItemsCount--;
		if (_animatedItemsCount == 0) {
			OnAnimationEnd();
			StartCoroutine(FinishSpawnerWork());
		}
	}

	/// <summary>
	/// AddChild instantiates a copy of the template, which is then destroyed; the added UIPanel at
	/// depth 1000 on "OverUILayer" draws the items above other UI.
	/// </summary>
	public static UITreasure CreateSpawner(Vector3 position) {
		var invisibleObject = new GameObject() {
			name = "Treasure Spawner <" + typeof(IUIDropItem) + ">",
			layer = LayerMask.NameToLayer("UI")
		};

		var newObject = NGUITools.AddChild(TopPanelBridge.UIPanel.GetTopPanelGameObject(), invisibleObject);
		newObject.transform.position = position;
		GameObject.DestroyImmediate(invisibleObject);

		var panel = newObject.AddComponent<UIPanel>();
		panel.sortingLayerName = "OverUILayer";
		panel.depth = 1000;

		var spawner = newObject.AddComponent<UITreasure>();
		return spawner;
	}

	/// <summary>
	/// If items are still moving, it drops their hooked callbacks and calls each item's finish
	/// directly, so no item's finish runs twice.
	/// </summary>
	public void AbortAnimation() {
		StopAllCoroutines();
		if (_animatedItemsCount > 0) {
			OnAnimationEnd = delegate() { };
			foreach (var item in dropItems){
				item.GetComponent<IUIDropItem>().OnBasicAnimationFinish();
			}
		}

		StartCoroutine(FinishSpawnerWork());
	}

	/// <summary>
	/// Each frame it removes destroyed items and destroys the spawner once the list is empty or
	/// null.
	/// </summary>
	IEnumerator FinishSpawnerWork() {
		WindowManager.OnCloseWindow -= AbortAnimation;
		OnAnimationEnd = delegate() { };
		while (dropItems != null && dropItems.Any()) {
			yield return new WaitForEndOfFrame();
			dropItems.RemoveAll((GameObject item) => item == null);
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// Only non-null arguments overwrite, so repeated calls combine; call it before
	/// GenerateTreasure, because PlayAnimation reads these values.
	/// </summary>
	public void SetAnimation(CurveType? type = null,
		TreasureDropSide? dropSide = null,
		Vector2? targerXRange = null,
		float? lifetime = null,
		float? force = null,
		float? delay = null,
		bool? haveBorders = null) {
		if (type != null) _type = type;
		if (dropSide != null) _dropSide = dropSide;
		if (targerXRange != null) _targerXRange = targerXRange;
		if (lifetime != null) _lifetime = lifetime;
		if (force != null) _force = force;
		if (delay != null) _delay = delay;
		if (haveBorders != null) _haveBorders = haveBorders;
	}
	private bool SetAnimation(AnimationData animationData) {
		_dropSide = _dropSide ?? animationData.dropSide;
		_targerXRange = _targerXRange ?? animationData.targerXRange;
		_lifetime = _lifetime ?? animationData.lifetime;
		_force = _force ?? animationData.force;
		_delay = _delay ?? animationData.delay;
		_haveBorders = _haveBorders ?? animationData.haveBorders;

		return _dropSide != null && _targerXRange != null &&
			_lifetime != null && _force != null && _delay != null && _haveBorders != null;
	}

	static AnimationData GetAnimationSettings(CurveType type) {
		AnimationCurvesModel curves = GameData.GetScriptableObject<AnimationCurvesModel>();
		AnimationData settings = curves.GetAnimationData(type);
		if (settings == null)
			DebugLogger.Log(null, "Настройки анимации не были найдены (включая стандартные). Нужно проверить ScriptableObject на наличие оных.", LogColor.red);
		return settings;
	}

	static GameObject InstantiateObject<ItemType>(GameObject parent, GameObject prefab, int sid, int count) where ItemType : IUIDropItem {
		GameObject newItem = NGUITools.AddChild(parent, prefab);
		newItem.GetComponent<ItemType>().Initialize(sid, count);
		return newItem;
	}

	GameObject GetPrefab<ItemType>() where ItemType : IUIDropItem {
		GameObject prefab = PrefabsManager.instance.GetUIDropPrefab<ItemType>();
		if (prefab) return prefab;

		DebugLogger.Log(prefab, "Префаб не найден. Нужно проверить PrefabsManager", LogColor.lime);
		AbortAnimation();
		return null;
	}

	static bool NeedChangeSide(Vector3 position, float itemWidth) {
		var screenPosition = UICamera.currentCamera.WorldToScreenPoint(position);
		return (screenPosition.x + itemWidth / 2) > Screen.width || (screenPosition.x - itemWidth / 2) < 0;
	}


	int GetDropSide() {
		if (_dropSide == TreasureDropSide.Right) return 1;
		if (_dropSide == TreasureDropSide.Left) return -1;
		return UnityEngine.Random.Range(-1000, 1000) < 0 ? -1 : 1;
	}

	/// <summary>
	/// Each further 15 units yields fewer items: 15/1, then 15/2, then 15/3, and so on. For 40 that
	/// is 15 + 7 + 10/3 = 25. Zero or a negative count gives 1.
	/// </summary>
	static int CountReducedDrop(int count) {
		var dropCount = 0;
		var reducedBy = 1;
		while (count > 0)
		{
			count -= 15;
			if (count >= 0) dropCount += 15 / reducedBy;
			else dropCount += (15 + count) / reducedBy;               
			reducedBy++;            
		}
		return Mathf.Max(1, dropCount);
    }
}
