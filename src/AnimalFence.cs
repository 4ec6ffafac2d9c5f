/*
 * Empty component whose Start and Update have no body.
 */
using UnityEngine;

public class AnimalFence : MonoBehaviour
{

	void Start () 
    {
	}

	void Update () 
    {
	}
}
