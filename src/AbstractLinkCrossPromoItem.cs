/*
 * Base for cross-promo task entries: set up from data, toggle a glow, and show completion.
 */
using UnityEngine;

public abstract class AbstractLinkCrossPromoItem : MonoBehaviour
{
	public abstract void Initialize(LinkCrossPromoItemData data);

	public abstract void MakeGlow();

	public abstract void StopGlow();

	public abstract void MakeComplete();
}
