/*
 * Event data holding a GameObject and the index of its block.
 */
using System;
using UnityEngine;

public class BlockInitEventArgs : EventArgs
{
    public GameObject Item { get; set; }
    public int BlockIndex { get; set; }
    public BlockInitEventArgs()
    {
    }
}
