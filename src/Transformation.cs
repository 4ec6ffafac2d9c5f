/*
 * Each frame, casts a ray from the mouse through the main camera against the Ground layer and
 * moves the object to the latest hit point. If the ray misses, the previous point is kept; before
 * any hit, that point is the origin.
 */
using UnityEngine;

public class Transformation : MonoBehaviour {

	private RaycastHit hit;
	private Vector3 point;
	private Ray ray;
	public bool isTra;
	private Transform thisTransform;

	// Use this for initialization
	void Start () 
	{
		thisTransform = transform;
	}
	
	// Update is called once per frame
	void Update () 
	{
		ray = Camera.main.ScreenPointToRay (Input.mousePosition);

		if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Ground")))
		{
			point = hit.point;
		}

		if(isTra)
		{
			transform.position = point;
		}
		else
		{
			thisTransform.position = point;
		}
	}
}
