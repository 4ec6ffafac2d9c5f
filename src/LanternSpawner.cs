/*
 * Keeps decorative lanterns floating over the map and gives them a path to follow. When the unit
 * pool reports that all units are loaded, WaitPrefabsLoading builds the prefab lists and
 * SpawnBirds creates the first lanterns. CheckSpawnByLevel then adds level-gated lanterns, both at
 * that moment and on every later level-up. Two cubic Bezier curves, sampled in the editor into
 * point lists, supply spawn points. GetPostionToMove sends a lantern diagonally downward toward
 * the other side, and ShortDistanceToMove cuts that line off where it first meets the map border.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Lantern spawner.
/// </summary>
public class LanternSpawner : MonoBehaviour
{

#region properties

	/// <summary>
	/// The instance is looked up lazily and cached. Unity's bool conversion also treats a destroyed
	/// object as missing, so a new search runs after the cached spawner is destroyed.
	/// </summary>
	public static LanternSpawner instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType<LanternSpawner>();
			}
			return _instance;
		}
	}


	/// <summary>
	/// Random.Range(int, int) excludes its maximum, so the angle is 45 to 74 degrees. The result
	/// always points right and down with length 70 and z 0. For example, 60 degrees gives about
	/// (60.6, -35).
	/// </summary>
	private static Vector3 RightDirection
	{
		get
		{
			int angle = Random.Range(45, 75);
			Vector3 newDirection = new Vector3(
				Mathf.Abs(Mathf.Sin(angle * Mathf.Deg2Rad) * LANTERN_DISTANCE),
				-Mathf.Abs(Mathf.Cos(angle * Mathf.Deg2Rad) * LANTERN_DISTANCE));
			return newDirection;
		}
	}

	/// <summary>
	/// Mirrors RightDirection on x, so it points left and down. For example, 60 degrees gives about
	/// (-60.6, -35).
	/// </summary>
	private static Vector3 LeftDirection
	{
		get
		{
			int angle = Random.Range(45, 75);
			Vector3 newDirection = new Vector3(
				-Mathf.Abs(Mathf.Sin(angle * Mathf.Deg2Rad) * LANTERN_DISTANCE),
				-Mathf.Abs(Mathf.Cos(angle * Mathf.Deg2Rad) * LANTERN_DISTANCE));
			return newDirection;
		}
	}

#endregion


	/// <summary>
	/// The instamce.
	/// </summary>
	private static LanternSpawner _instance;
	/// <summary>
	/// The lantern speed.
	/// </summary>
	public int lanternSpeed;
	/// <summary>
	/// The lantern delay.
	/// </summary>
	public int lanternDelay;

	/// <summary>
	/// Number of lanterns spawned initialy after game start
	/// </summary>
	public int poolSize = 3;

	/// <summary>
	/// The left bezier points. Two start points(calccurve1 and calccurve2), and two end(anchorPoint1 and anchorPoint2)
	/// </summary>
	public Vector3[] leftBezierPoints;
	/// <summary>
	/// The right bezier points. Two start points(calccurve1 and calccurve2), and two end(anchorPoint1 and anchorPoint2)
	/// </summary>
	public Vector3[] rightBezierPoints;
	/// <summary>
	/// Left top point of the map border
	/// </summary>
	[SerializeField]
	private Vector3 leftTopBoard;
	/// <summary>
	/// Right bottom point of the map border
	/// </summary>
	[SerializeField]
	private Vector3 rightBottomBoard;

	/// <summary>
	/// List contains all lantern prefabs
	/// </summary>
	List<GameObject> prefabs;

	/// <summary>
	/// Lantern prefabs spawned when the user reaches a level
	/// </summary>
	List<LanternByLevel> lanternPrefabsByLevel;
	/// <summary>
	/// Describes one level-gated group of lanterns. CheckSpawnByLevel spawns two copies of each
	/// prefab in the group once the player's level reaches the threshold.
	/// </summary>
	[System.Serializable]
	public class LanternByLevel
	{
		[HideInInspector]
		public List<GameObject> prefabs;
		/// <summary>
		/// Holds a number stored as text and read with int.Parse. A value that is not numeric
		/// throws during the level check.
		/// </summary>
		public string levelToSpawn;
		/// <summary>
		/// Once this is set, later level-ups skip the group, so each group spawns only once per
		/// session.
		/// </summary>
		[HideInInspector]
		public bool isAlreadySpawned;
	}

	/// <summary>
	/// The lantern z position.
	/// </summary>
	public float lanternZPos = -2;

	/// <summary>
	/// The points count.
	/// </summary>
	public int PointsCount = 100;
	/// <summary>
	/// List of points on the left path
	/// </summary>
	public List<Vector3> _positionsLeft;
	/// <summary>
	/// List of points on the right path
	/// </summary>
	public List<Vector3> _positionsRight;

	/// <summary>
	/// Length of a single lantern move
	/// </summary>
	private const int LANTERN_DISTANCE = 70;

	/// <summary>
	/// The handler is subscribed before the load coroutine starts, so the load-finished event
	/// cannot fire before anyone is listening.
	/// </summary>
	private void Start()
	{
		UnitPool.OnAllUnitsLoad += WaitPrefabsLoading;
		StartCoroutine(AssetBundleLoader.instance.AddToPrefabsManager(new string[] { 240.ToString(), 241.ToString(), 3250.ToString() }, true));
	}

	private void OnDestroy()
	{
		User.UserLvlUp -= CheckSpawnByLevel;
	}

	/// <summary>
	/// The lists are filled only here, so SpawnBirds and CheckSpawnByLevel need this to have run
	/// first. Units 240 and 241 are the base lanterns. Unit 3250 is gated at level 12.
	/// </summary>
	private void WaitPrefabsLoading()
	{
		prefabs = new List<GameObject>()
		{
			PrefabsManager.instance.GetUnit(240.ToString()),
			PrefabsManager.instance.GetUnit(241.ToString()),
		};

		lanternPrefabsByLevel = new List<LanternByLevel>() {
			new LanternByLevel {
				prefabs = new List<GameObject>()
				{
					PrefabsManager.instance.GetUnit(3250.ToString()),
				},
				levelToSpawn = "12"
		}
		};

		SpawnBirds();
	}

	/// <summary>
	/// Spawns the lantern pool from random prefabs and one lantern of every prefab,
	/// then spawns the lanterns available for the user level.
	/// </summary>
	private void SpawnBirds()
	{
		// With the default poolSize of 3 and two base prefabs, the player starts with 3 random
		// lanterns plus one of each prefab, 5 in all. The prefabs list must not be empty, or
		// indexing it throws.
		for (int i = 0; i < poolSize; i++)
		{
			var rndIndex = Random.Range(0, prefabs.Count);
			// The lantern has no parent, so its local position is its world position. Only z is
			// set to lanternZPos here; x and y stay at 0.
			GameObject lantern = Instantiate(prefabs[rndIndex], Vector3.zero, Quaternion.identity);
			lantern.transform.localPosition = new Vector3(0, 0, lanternZPos);
		}

		foreach (GameObject item in prefabs)
		{
			var lantern = Instantiate(item, Vector3.zero, Quaternion.identity);
			lantern.transform.localPosition = new Vector3(0, 0, lanternZPos);

		}
		// The level is checked once at the current value before subscribing. This way a player who
		// is already at or above a threshold still gets those lanterns.
		CheckSpawnByLevel(User.instance.userLevel.ToString());
		User.UserLvlUp += CheckSpawnByLevel;
	}


	/// <summary>
	/// A group spawns once the level reaches its threshold. For example, at level "12" against
	/// threshold "12", the test 12 &lt; 12 is false, so two lanterns of 3250 appear and the flag
	/// stops level 13 from adding more.
	/// </summary>
	private void CheckSpawnByLevel(string level)
	{
		foreach (var item in lanternPrefabsByLevel)
		{
			if (item.isAlreadySpawned) continue;
			if (int.Parse(level) < int.Parse(item.levelToSpawn)) continue;
			foreach (var itemPref in item.prefabs)
			{
				for (int i = 0; i < 2; i++)
				{
					GameObject lantern = Instantiate(itemPref, Vector3.zero, Quaternion.identity);
					lantern.transform.localPosition = new Vector3(0, 0, lanternZPos);
				}
			}
			item.isAlreadySpawned = true;
		}
	}


	/// <summary>
	/// This editor command runs only when picked from the component's context menu. The sampled
	/// lists are serialized and reused at runtime. Sample i uses t = i/(PointsCount-1), so the
	/// first point is p0 and the last is p3. With 100 points, t steps by about 0.0101. PointsCount
	/// must be at least 2.
	/// </summary>
	[ContextMenu("Create Vectors")]
	private void CreateCurve()
	{
		_positionsLeft = new List<Vector3>();
		_positionsRight = new List<Vector3>();

		for (int i = 0; i < PointsCount; i++)
		{
			Vector3 vectorLeft = CalculateBezierPoint(
				(float)i / ((float)PointsCount - 1),
				leftBezierPoints[0], leftBezierPoints[1], leftBezierPoints[2], leftBezierPoints[3]);
			_positionsLeft.Add(vectorLeft);
		}

		for (int i = 0; i < PointsCount; i++)
		{
			Vector3 vectorRight = CalculateBezierPoint(
				(float)i / ((float)PointsCount - 1),
				rightBezierPoints[0], rightBezierPoints[1], rightBezierPoints[2], rightBezierPoints[3]);
			_positionsRight.Add(vectorRight);
		}
	}

	/// <summary>
	/// Calculates a point on a cubic Bezier curve
	/// </summary>
	/// <param name="t">The blend value</param>
	/// <param name="p0">start point</param>
	/// <param name="p1">cale1</param>
	/// <param name="p2">calce2</param>
	/// <param name="p3">end point</param>
	/// <returns>Created vector</returns>
	private static Vector3 CalculateBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
	{
		// Uses the Bernstein form, where the four weights always sum to 1. At t = 0.5 the weights
		// are 0.125, 0.375, 0.375 and 0.125, so the middle control points pull hardest.
		float u = 1 - t;
		float tt = t * t;
		float uu = u * u;
		float uuu = uu * u;
		float ttt = tt * t;

		Vector3 p = uuu * p0;
		p += 3 * uu * t * p1;
		p += 3 * u * tt * p2;
		p += ttt * p3;

		return p;
	}

	/// <summary>
	/// Draws the four control points of each curve in red and green, the sampled points in magenta,
	/// and the two border corners in cyan. Both Bezier arrays need at least four entries.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		for (int i = 0; i < 4; i++)
		{
			Gizmos.color = new Color(1, 0, 0, 0.5f);
			Gizmos.DrawCube(leftBezierPoints[i], new Vector3(5, 5, 1));

			Gizmos.color = new Color(0, 1, 0, 0.5f);
			Gizmos.DrawCube(rightBezierPoints[i], new Vector3(5, 5, 1));

		}

		foreach (Vector3 myPoints in _positionsLeft)
		{
			Gizmos.color = new Color(1, 0, 1, 0.5f);
			Gizmos.DrawCube(myPoints, new Vector3(1, 1, 1));
		}

		foreach (Vector3 myPoints in _positionsRight)
		{
			Gizmos.color = new Color(1, 0, 1, 0.5f);
			Gizmos.DrawCube(myPoints, new Vector3(1, 1, 1));
		}

		//draw Board
		Gizmos.color = new Color(0, 1, 1, 0.5f);
		Gizmos.DrawSphere(leftTopBoard, 2);
		Gizmos.color = new Color(0, 1, 1, 0.5f);
		Gizmos.DrawSphere(rightBottomBoard, 2);
	}

	/// <summary>
	/// Calcs the position for lantern spawning 
	/// </summary>
	/// <returns>spawn position.</returns>
	public Vector3 GetPositionToSpawn()
	{
		// Chooses a side with even odds, then a uniform index into that side's list. Both lists
		// must be non-empty, which means CreateCurve must have been run and saved.
		return Random.Range(0, 2).Equals(0) ? _positionsLeft[Random.Range(0, _positionsLeft.Count)] : _positionsRight[Random.Range(0, _positionsRight.Count)];
	}

	/// <summary>
	/// Returns new move position according current position. If position lies on the left path -> new move point in right side of lantern
	/// </summary>
	/// <param name="currentPosition">Current position.</param>
	/// <returns>The position to move.</returns>
	public Vector3 GetPostionToMove(Vector3 currentPosition)
	{
		//check current side
		bool isRightDirection = _positionsLeft.Contains(currentPosition);
		// List.Contains uses Vector3.Equals, which compares components exactly. Only a point taken
		// unchanged from _positionsLeft counts as the left side and moves right. Every other
		// position moves left.
		Vector3 newDirection = isRightDirection ? RightDirection + currentPosition : LeftDirection + currentPosition;
		//check another one distance form point to border
		newDirection = ShortDistanceToMove(currentPosition, newDirection, isRightDirection);
		return newDirection;
	}

	/// <summary>
	/// Shorts the distance to move. Calculate distance to borders of the map.Compares distance
	/// and return closed one 
	/// </summary>
	/// <returns>Position to move.</returns>
	/// <param name="currentPosition">Current position.</param>
	/// <param name="moveTo">Move to.</param>
	private Vector3 ShortDistanceToMove(Vector3 currentPosition, Vector3 moveTo, bool isRightDirection)
	{
		//check distance from camera border to new position
		float x2 = currentPosition.x;
		// Builds the line through the current point and the target. It then intersects that line
		// with the bottom border (y = rightBottomBoard.y) and with the side border the line is
		// heading toward.
		float x3 = moveTo.x;
		float y2 = currentPosition.y;
		float y3 = moveTo.y;

		//y = ax+b
		Vector3 newYPosition = new Vector3(-(((x3 - x2) * rightBottomBoard.y + (x2 * y3 - x3 * y2)) / (y2 - y3)), rightBottomBoard.y);

		// The direction properties always have nonzero x and y, because sin and cos are positive
		// for 45 to 74 degrees. So neither y2-y3 nor x2-x3 can be zero in these divisions.
		Vector3 newXPosition = isRightDirection
			? new Vector3(rightBottomBoard.x, ((y2 - y3) * rightBottomBoard.x + (x2 * y3 - x3 * y2)) / (x2 - x3))
			: new Vector3(leftTopBoard.x, ((y2 - y3) * leftTopBoard.x + (x2 * y3 - x3 * y2)) / (x2 - x3));

		float xLen = Vector3.SqrMagnitude(currentPosition - newXPosition);
		float yLen = Vector3.SqrMagnitude(currentPosition - newYPosition);

		// Keeps whichever crossing is nearer, which is the border the line reaches first. For
		// example, from (0,0) toward (60,-35) with the corner at (100,-50), the bottom crossing
		// (85.7,-50) at about 9847 squared distance beats the side crossing (100,-58.3) at about
		// 13403. The returned point always lies on the border, with z 0.
		moveTo = xLen < yLen ? newXPosition : newYPosition;

		return moveTo;
	}
}
