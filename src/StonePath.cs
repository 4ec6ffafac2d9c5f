/*
 * Moves its object along a named iTween path, forward or reversed, at linear speed. While the
 * renderer is visible, it turns the parent about Y by rotate degrees each frame and enables any
 * iTween component. Becoming invisible stops the rotation and disables that component.
 */
using UnityEngine;
using System.Collections;

public class StonePath : MonoBehaviour
{
	public float time;
	public string pathName;
	public float rotate;
	public bool reversed;
	private IEnumerator ie;

	public IEnumerator move()
	{
		Vector3[] path;
		if (!reversed) 
		{
			path = iTweenPath.GetPath (pathName);
		} 
		else
		{
			path = iTweenPath.GetPathReversed (pathName);
		}

		Hashtable hash = iTween.Hash("path", path, "time", time, "easetype", iTween.EaseType.linear, "oncomplete", "move");
		
		iTween.MoveTo(gameObject, hash);
		yield return null;
	}

	public IEnumerator Rotate()
	{
		while(true)
		{
			yield return new WaitForEndOfFrame();
			transform.parent.Rotate(0f, 1f*rotate, 0f);
		}
	}

	void OnBecameVisible()
	{
		ie = Rotate();
		StartCoroutine(ie);

		enableDisableStones(true);
	}

	void OnBecameInvisible()
	{
		StopCoroutine(ie);

		enableDisableStones(false);
	}

	void enableDisableStones(bool enable)
	{
		if(GetComponent<iTween>() != null)
		{
			GetComponent<iTween>().enabled = enable;
		}
	}
}
