using UnityEngine;

[RequireComponent(typeof(RequireToAttach))]
public class RequireAttached : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
