/*
 * Tweens the main camera over two seconds to this object's x, 4 units below its y, at z -10, and
 * points the object named "Arrow" at this position.
 */
using UnityEngine;

public class IslandZone : MonoBehaviour{
	public string sid;

    public void MoveToZone()
    {
        Vector3 pos = transform.position;
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("x", pos.x, "y", pos.y - 4, "z", -10, "time", 2));
        MarkWithArrow(pos);
    }

    public void MarkWithArrow(Vector3 localPosition) {
        GameObject arrow = GameObject.Find("Arrow");
        arrow.GetComponent<MarkArrow>().InitializationArrow(localPosition);
    }
}
