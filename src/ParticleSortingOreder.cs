/*
 * A MonoBehaviour whose Start and Update run no code, so attaching it changes nothing.
 */
using UnityEngine;

public class ParticleSortingOreder : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
