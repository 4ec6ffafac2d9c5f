/*
 * Holds a fixed number of clones of PooledObject under one parent in an array whose order matches
 * their sibling order. It rotates the array as a list scrolls, so the item leaving one end is
 * reused at the other. CreatePool must run first, and the cached first and last items are
 * refreshed after every reorder.
 */
using System;
using System.Linq;
using UnityEngine;

public class UINewPool : MonoBehaviour
{
	public int Count
	{
		get
		{
			return this._count;
		}
	}

	public T GetFirst<T>() where T : MonoBehaviour
	{
		return this._firstObject as T;
	}

	public T GetLast<T>() where T : MonoBehaviour
	{
		return this._lastObject as T;
	}

	public T[] GetPooledObjects<T>() where T : MonoBehaviour
	{
		// Cast throws InvalidCastException if any pooled item is not a T.
		return this._pooledObjects.Cast<T>().ToArray<T>();
	}

	public MonoBehaviour this[int i]
	{
		get
		{
			return this._pooledObjects[i];
		}
	}

	public void CreatePool<T>(GameObject parentTransform) where T : MonoBehaviour
	{
		this._pooledObjects = new MonoBehaviour[this.Count];
		for (int i = 0; i < this.Count; i++)
		{
			GameObject gameObject = NGUITools.AddChild(parentTransform, this.PooledObject.gameObject);
			gameObject.name = this.PooledObject.gameObject.name + "_" + i;
			this._pooledObjects[i] = gameObject.GetComponent<T>();
		}
	}

	public void ResetElementsOrder()
	{
		MonoBehaviour[] array = new MonoBehaviour[this.Count];
		for (int i = 0; i < array.Length; i++)
		{
			// Restores creation order by taking the first item whose name ends with the "_" and index that
			// CreatePool appended, then moves it to that sibling slot.
			array[i] = this._pooledObjects.First((MonoBehaviour c) => c.name.EndsWith("_" + i, StringComparison.Ordinal));
			array[i].transform.SetSiblingIndex(i);
		}
		this._pooledObjects = array;
		this.SetExtremeObjects();
	}

	public void SetExtremeObjects()
	{
		this._firstObject = this._pooledObjects.First<MonoBehaviour>();
		this._lastObject = this._pooledObjects.Last<MonoBehaviour>();
	}

	public void UpdateFirstElement()
	{
		// Rotates left, so [A, B, C] becomes [B, C, A], and A also becomes the last sibling.
		MonoBehaviour item = this._pooledObjects.First<MonoBehaviour>();
		for (int i = 0; i < this.Count - 1; i++)
		{
			this._pooledObjects[i] = this._pooledObjects[i + 1];
		}
		this._pooledObjects[this.Count - 1] = item;
		item.transform.SetAsLastSibling();
		this.SetExtremeObjects();
	}

	public void UpdateLastElement()
	{
		// Rotates right, so [A, B, C] becomes [C, A, B], and C becomes the first sibling.
		MonoBehaviour item = this._pooledObjects.Last<MonoBehaviour>();
		for (int i = this.Count - 1; i > 0; i--)
		{
			this._pooledObjects[i] = this._pooledObjects[i - 1];
		}
		this._pooledObjects[0] = item;
		item.transform.SetAsFirstSibling();
		this.SetExtremeObjects();
	}

	[SerializeField]
	protected MonoBehaviour PooledObject;

	[SerializeField]
	protected int _count = 10;

	private MonoBehaviour[] _pooledObjects;

	private MonoBehaviour _firstObject;

	private MonoBehaviour _lastObject;
}
