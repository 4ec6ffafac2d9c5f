/*
 * Spins the parent around its Y axis by a random 0.1–0.25 degrees per frame, only while visible.
 */
using System.Collections;
using UnityEngine;

public class StoneRotator : MonoBehaviour {
	private void OnBecameVisible(){
		StartCoroutine("Rotate");
	}

	private void OnBecameInvisible(){
        StopCoroutine("Rotate");
	}

	public IEnumerator Rotate(){
		float coef = Random.Range(0.1f, 0.25f);
		while (true) {
			yield return new WaitForEndOfFrame();
			transform.parent.Rotate(0, 1 * coef, 0);
		}
	}
}
