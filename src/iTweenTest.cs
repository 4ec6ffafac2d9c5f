using UnityEngine;

public class iTweenTest : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		iTween.PunchPosition(gameObject, iTween.Hash("y", 1, "time", 2));
	}
}
