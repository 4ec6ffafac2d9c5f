/*
 * Treats the pooled list as a ring whose ends are marked by first and last, and moves those
 * markers instead of the items. CreatePool appends clones, then SetExtremeObjects must set the
 * markers before anything else reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIObjectsPool : MonoBehaviour
{
	public GameObject First
	{
		get
		{
			return this.first;
		}
	}

	public GameObject Last
	{
		get
		{
			return this.last;
		}
	}

	public List<GameObject> GetSortedList()
	{
		List<GameObject> list = new List<GameObject>();
		// Lists the items starting at first and wrapping around: [A, B, C, D] with first C gives
		// [C, D, A, B]. If first is not in the list, IndexOf returns -1 and indexing at -1 throws.
		int firstIndex = this.pooledObjects.IndexOf(this.First);
		for (int i = firstIndex; i < this.pooledObjects.Count; i++)
		{
			list.Add(this.pooledObjects[i]);
		}
		for (int j = 0; j < firstIndex; j++)
		{
			list.Add(this.pooledObjects[j]);
		}
		return list;
	}

	public void CreatePool(GameObject parent)
	{
		for (int i = 0; i < this.pooledAmount; i++)
		{
			GameObject clone = NGUITools.AddChild(parent, this.pooledObject);
			this.pooledObjects.Add(clone);
			clone.name = "PoolObject " + i;
		}
	}

	public void SetExtremeObjects()
	{
		this.first = this.pooledObjects.First<GameObject>();
		this.last = this.pooledObjects.Last<GameObject>();
	}

	public GameObject GetPooledObjects(bool getFirst = true)
	{
		// With getFirst, the first item is returned and becomes last, and the next item becomes
		// first: [A, B, C, D] with first A returns A and leaves first B, last A. Otherwise, last
		// is returned and becomes first, and its predecessor becomes last. Returns null when the
		// marker is not in the list.
		for (int i = 0; i < this.pooledObjects.Count; i++)
		{
			if (getFirst)
			{
				if (this.pooledObjects[i] == this.first)
				{
					this.last = this.first;
					if (i + 1 == this.pooledObjects.Count)
					{
						this.first = this.pooledObjects[0];
					}
					else
					{
						this.first = this.pooledObjects[i + 1];
					}
					return this.last;
				}
			}
			else
			{
				if (this.pooledObjects[i] == this.last)
				{
					this.first = this.last;
					if (i - 1 == -1)
					{
						this.last = this.pooledObjects[this.pooledObjects.Count - 1];
					}
					else
					{
						this.last = this.pooledObjects[i - 1];
					}
					return this.first;
				}
			}
		}
		return null;
	}

	public GameObject pooledObject;

	public List<GameObject> pooledObjects;

	public int pooledAmount = 10;

	private GameObject first;

	private GameObject last;
}
