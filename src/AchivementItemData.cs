/*
 * Holds a stage number and a count, both set together by the constructor.
 */
using UnityEngine;

public class AchivementItemData  {

	public int stage;
	public int count;

	public AchivementItemData (int stage, int count) {
		this.stage = stage;
		this.count = count;
	}
}
