/*
 * Snapshots local position and scale on Initialize and restores them on every later enable,
 * undoing changes made in between.
 */
using UnityEngine;

[RequireComponent( typeof ( RectTransform ) )]
public class TweenCorrector : MonoBehaviour
{
	private Vector3 locPos;
	private Vector3 locScale;
	private bool initialized;

	public void Initialize()
	{
		locPos = transform.localPosition;
		locScale = transform.localScale;
		initialized = true;
	}

	void OnEnable()
	{
		if ( initialized )
		{
			transform.localPosition = locPos;
			transform.localScale = locScale;
		}
	}
}
