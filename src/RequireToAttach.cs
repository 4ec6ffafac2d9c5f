using UnityEngine;

[RequireComponent(typeof(RequireAttached))]
public class RequireToAttach : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
