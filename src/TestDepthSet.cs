/*
 * Puts the renderer on the Unit sorting layer at order -29999 on start.
 */
using UnityEngine;

public class TestDepthSet : MonoBehaviour
{
	// Use this for initialization
	void Start () 
	{
		GetComponent<Renderer>().sortingLayerName = "Unit";
		GetComponent<Renderer>().sortingOrder = - 29999;
	}

	void Call()
	{
	}
}
