/*
 * Holds stone settings and a helper that rotates a list of path points.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoveManager : MonoBehaviour {

	public GameObject [] stoneGo;
	public int stones;
	public Vector2 timeRange;

	void Start () 
	{
		GameObject up;
	}

	void Shift(List<Vector3> nodes, int k)
	{
		// Rotates every point except the last one forward k places, then copies the new first
		// point into the last slot. For [A,B,C,A] with k 1, the list becomes [C,A,B,C]. The list
		// needs at least two points.
		for(int j = 0; j < k; j ++)
			{
			Vector3 tmp_vec3 = nodes[nodes.Count - 2];
				for(int i = nodes.Count  - 2; i > 0; i --)
				{
					nodes[i] = nodes[i - 1];
				}
				nodes[0] = tmp_vec3;
			}
		nodes[nodes.Count - 1] = nodes[0];
	}
}
