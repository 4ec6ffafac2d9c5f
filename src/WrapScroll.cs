/*
 * Adds blockCount copies of itemPref under container, at most 255 because the count is a byte. It
 * relays each UIWrapContent item refresh as a BlockInitialized event carrying the item and its
 * realIndex rather than its wrap slot.
 */
using System;
using UnityEngine;

public class WrapScroll : MonoBehaviour
{
	public UIWrapContent scrollWrap;

	public int BlocksCount { get; private set; }

	public event EventHandler<BlockInitEventArgs> BlockInitialized;

	public void Initialize(GameObject container, GameObject itemPref, byte blockCount)
	{
		this.BlocksCount = (int)blockCount;
		for (int i = 0; i < this.BlocksCount; i++)
		{
			NGUITools.AddChild(container, itemPref);
		}
		// Assigning here replaces any earlier handler on scrollWrap.
		this.scrollWrap.onInitializeItem = delegate(GameObject obj, int wrapIndex, int realIndex)
		{
			this.InitializeBlock(obj, realIndex);
		};
	}

	private void InitializeBlock(GameObject obj, int index)
	{
		EventHandler<BlockInitEventArgs> blockInitialized = this.BlockInitialized;
		if (blockInitialized != null)
		{
			blockInitialized(this, new BlockInitEventArgs
			{
				Item = obj,
				BlockIndex = index
			});
		}
	}
}
