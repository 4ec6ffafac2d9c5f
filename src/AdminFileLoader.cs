/*
 * Keeps this GameObject, with its adminFile value, alive across scene loads.
 */
using UnityEngine;

public class AdminFileLoader : MonoBehaviour
{
    public string adminFile;

	void Start ()
    {
        DontDestroyOnLoad(gameObject);
	}
	
}
