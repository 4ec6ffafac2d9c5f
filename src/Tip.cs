/*
 * Base for tips. PutTipUI adds the prefab as an NGUI child, while PutTip instantiates and
 * reparents it. Both set tipParent before Initialize so subclass setup can use it.
 */
using UnityEngine;
using System;
using System.Collections;

public class Tip : MonoBehaviour
{
	public float Width { get; set; }

	public float Height { get; set; }

    public GameObject tipParent { get; set; }

    public Vector2 parentSize { get; set; }

    protected Hashtable hash;

    public event EventHandler DestroyEvent;

    public static Tip PutTipUI(GameObject parent, GameObject tipPrefab, params object[] args)
    {
        Tip tip = NGUITools.AddChild(parent, tipPrefab).GetComponent<Tip>();

        tip.tipParent = parent;
        tip.Initialize(args);

        return tip;
    }

    public static Tip PutTip(GameObject parent, GameObject tipPrefab, params object[] args)
    {
        Tip tip = Instantiate(tipPrefab).GetComponent<Tip>();
        tip.transform.parent = parent.transform;
		
		tip.tipParent = parent;
        tip.Initialize(args);

        return tip;
    }

    public virtual void Initialize(params object[] args)
    {
        // Callers pass alternating keys and values. "parSize" defaults to zero, "locPos" (if
        // present) sets the local position, and subclasses read further keys from hash.
        hash = Helper.Hash(args);

        if (hash == null)
            hash = new Hashtable();

        if (hash.ContainsKey("parSize")) {
            parentSize = (Vector2)hash["parSize"];
        } else {
            parentSize = Vector2.zero;
        }

        if (hash.ContainsKey("locPos"))
        {
            transform.localPosition = (Vector3)hash["locPos"];
        }
    }

    public virtual void DestroyTip()
    {
        if (DestroyEvent != null)
            DestroyEvent(this, EventArgs.Empty);
    }
}
