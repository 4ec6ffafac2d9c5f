/*
 * On every enable, moves the particle system to the OverUILayer sorting layer and loops the object
 * along the local path in four seconds at constant speed.
 */
using UnityEngine;

public class MiracleMove : MonoBehaviour {

	public Vector3[] path;
	private GameObject particleParent;
	public ParticleSystem part;

	void OnEnable(){		
		part.GetComponent<Renderer>().sortingLayerName = "OverUILayer";

		iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "looptype", iTween.LoopType.loop, "path", path, "easetype", iTween.EaseType.linear, "movetopath", false, "time", 4));
	}
}
