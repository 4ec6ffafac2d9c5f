/*
 * Makes the arrow tappable by finding a Unit among its parent's children and forwarding taps to
 * it. Taps are ignored in replace mode and for Resource units. Resize and SetVisible have empty
 * bodies, so the Cloud base's scaling and visibility changes do not act on the arrow.
 */
using UnityEngine;

public class ArrowTipClick : Cloud
{
    private Unit parentUnit;
    private SphereCollider sphereCollider;

    protected override void Start()
    {
        var tfParent = transform.parent;
        parentUnit = tfParent.GetComponentInChildren<Unit>();
        
        if (parentUnit != null)
        {
            // The collider is enabled only when a unit is found, so otherwise the arrow takes no
            // taps.
            GetComponent<SphereCollider>().enabled = true;
        }
    }

    public override void MouseUp()
    {
        if (MainCameraController.instance.replaceMode)
        {
            return;
        }

        if (parentUnit != null && !(parentUnit is Resource))
        {
            // The unit is recorded as picked before its click runs.
            RaycastThrow.Instance.pickedUnit = parentUnit.gameObject;
            parentUnit.Clicked();
        }
    }

  protected override void Resize(float scale)
  {
  }
  public override void SetVisible(bool isVisible)
  {
  }
}
