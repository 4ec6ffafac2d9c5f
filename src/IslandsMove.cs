/*
 * Drifts the object along local x by coef each frame. Since moveRange starts at 5, the first leg
 * moves 5 units left, and after that each leg swings 10 units; with coef 0.001 a full leg takes
 * 10,000 frames.
 */
using UnityEngine;

public class IslandsMove : MonoBehaviour {

	Transform thisTransform;
	bool moveDirection;
	float moveRange = 5;
	public float coef = 0.001f;

	void Start () {
		thisTransform = transform;
	}

	void Update () {
		if (moveDirection) {
			thisTransform.localPosition = new Vector3 (thisTransform.localPosition.x + coef, thisTransform.localPosition.y, thisTransform.localPosition.z);

			moveRange -= coef;
			if (moveRange < 0) {
				moveDirection = !moveDirection;
			}
		} else {
			thisTransform.localPosition = new Vector3 (thisTransform.localPosition.x - coef, thisTransform.localPosition.y, thisTransform.localPosition.z);

			moveRange += coef;
			if (moveRange > 10) {
				moveDirection = !moveDirection;
			}
		}
	}
}
