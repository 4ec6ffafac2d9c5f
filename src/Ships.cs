/*
 * Holds ship prefabs set in the inspector and an array for ship instances, with no behavior.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class Ships : MonoBehaviour
{
	[SerializeField] private GameObject[] shipsPrefabs;
	private GameObject[] ships;
}
