using UnityEngine;

/// <summary>
/// Keeps a unit's particle systems drawn just above the unit: same sorting layer as the unit's
/// main sprite, order raised by addToOrder.
/// </summary>
public class ParticleSortOrder : MonoBehaviour
{
    public int addToOrder;

    private void Start()
    {
        SortOrder();
    }

    public void SortOrder()
    {
        if (transform.parent == null)
        {
            return;
        }

        var unitSprite = transform.parent.GetComponentInParent<SpriteRenderer>();
        if (unitSprite == null)
        {
            return;
        }

        foreach (var part in GetComponentsInChildren<ParticleSystem>(true))
        {
            var rend = part.GetComponent<Renderer>();
            rend.sortingLayerName = unitSprite.sortingLayerName;
            rend.sortingOrder = unitSprite.sortingOrder + addToOrder;
        }
    }
}
