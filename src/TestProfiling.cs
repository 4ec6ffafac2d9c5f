/*
 * Once a second, writes total allocated memory into the label on the same object, in whole
 * megabytes by integer division.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Profiling;

public class TestProfiling : MonoBehaviour 
{
	UILabel label;
	// Use this for initialization
	void Start () 
	{
		label = GetComponent<UILabel>();
		StartCoroutine(TestMemoryProfiling());
		
	}
	
	IEnumerator TestMemoryProfiling()
	{
		while(true)
		{
			yield return new WaitForSeconds(1);
			label.text = (Profiler.GetTotalAllocatedMemoryLong()/1024/1024).ToString();
		}
	}
}
