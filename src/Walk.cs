/*
 * Moves a character over its island's tile grid and plays its walk and rest animations. While
 * idle, Update counts down to random rest animations. While walking, it advances one path node
 * each time a 0-to-1 timer fills, moving the unit's grid registration, depth, walk animation and
 * facing. Between nodes it lerps the parent transform between the two nodes' screen positions.
 * StartWalk picks a random free cell near walkCenter, and WalkTo goes to a given cell; both use
 * the island's A* search. Every IsWalked assignment raises WalkedChangeState.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public enum WalkState
{
    /// <summary>
    /// NOTFINDPATH is raised only by WalkTo when the search finds no path. The IsWalked setter
    /// raises the other two states.
    /// </summary>
    WALK, REST, NOTFINDPATH
}

public class WalkStateArgs : EventArgs
{
    public WalkState curWalkState;
}

public class Walk : MonoBehaviour {
	#region For citizen
	[SerializeField]
	private int radius = 5;
	#endregion
    [SerializeField]
    private int numberOfRestAnimation;

    [SerializeField]
    private float walkSpeed = 1;
    
    [HideInInspector]
    public bool flying;
    
    /// <summary>
    /// Starts as an empty delegate so it can be raised without a null check.
    /// </summary>
    public event EventHandler<WalkStateArgs> WalkedChangeState = delegate {};
    
    private bool _isWalked;
    public bool IsWalked
    {
        get
        {
            return _isWalked;
        }
        set
        {
            // The event fires on every assignment, even when the value does not change.
            _isWalked = value;
            var state = value ? WalkState.WALK : WalkState.REST;
            HandlerChangeState(state);
        }
    }
    
    [HideInInspector]
    public Vector2 walkCenter;
    [HideInInspector]
    public bool walkStoped;
    /// <summary>
    /// Range in seconds between rest animations; Start draws the first wait from the same 5 to 10
    /// span.
    /// </summary>
    private Vector2 restAnimationPeriod = new Vector2(5f, 10f);

    private LinkedList<MyPathNode> path;

    private Transform parentTransform;
    private SpriteRenderer _spriteRenderer;
    private Vector2 startPosotion;
    private Vector2 finishPosition;
    private bool facingLeft;
    private bool _haveRest;
    private float timeToRest;
    /// <summary>
    /// Progress from 0 to 1 between startPosotion and finishPosition. Reaching 1 moves the unit on
    /// to the next node.
    /// </summary>
    private float time;
    
    private Replace _replace;
    
    private Replace replace
    {
        get
        {
            if (_replace == null)
                _replace = GetComponent<Replace>();
            return _replace;
        }
        set
        {
            _replace = value;
        }
    }
    
    private Island _unitIsland;
    /// <summary>
    /// Taken from Replace on first use and cached after that.
    /// </summary>
    private Island unitIsland
    {
        get
        {
            if (_unitIsland == null)
                _unitIsland = replace.unitIsland;
            return _unitIsland;
        }
        set
        {
            _unitIsland = value;
        }
    }
    
    private Animator _animator;
    private Animator animator
    {
        get
        {
            if (_animator == null)
                _animator = GetComponent<Animator>();
            return _animator;
        }
        set
        {
            _animator = value;
        }
    }

    private void Start()
    {
        _haveRest = numberOfRestAnimation > 0;
        facingLeft = true;
        IsWalked = false;
        path = new LinkedList<MyPathNode>();
        _spriteRenderer = (SpriteRenderer)GetComponent("SpriteRenderer");
        // Movement is applied to the parent, so the unit must have a parent transform.
        parentTransform = transform.parent.transform;
        timeToRest = UnityEngine.Random.Range(5f, 10f);
    }
    
    private void HandlerChangeState(WalkState walkState)
    {
        WalkedChangeState(this, new WalkStateArgs{ curWalkState = walkState});
    }

    private void Update () {
        // When the countdown expires, a new random wait begins and a random rest animation from 1
        // to numberOfRestAnimation is requested.
        if (timeToRest <= 0 && _haveRest && !flying)
        {
            timeToRest = UnityEngine.Random.Range(restAnimationPeriod.x, restAnimationPeriod.y);
            animator.SetInteger("NumberOfRestAnimation", UnityEngine.Random.Range(1, numberOfRestAnimation + 1));
        }
        if (!IsWalked)
        {
            // An idle flying unit tries a new random walk every frame until one succeeds.
            if (!flying)
                timeToRest -= Time.deltaTime;
            else
                StartWalk();
        } else
        {
            // A step completes when time reaches 1. StartWalk and WalkTo set time to 1, so the
            // first Update takes the first node at once.
            if (time >= 1f)
            {
                time = 0f;
                if (path == null)
                {
                    IsWalked = false;
                    animator.ResetTrigger("WalkBack");
		            animator.ResetTrigger("WalkFace");
                    animator.SetTrigger("StopWalk");
                    return;
                }
                // The first node is the cell just reached. The unit is registered there, its depth
                // is recalculated and that cell becomes the start of the next segment.
                MyPathNode node = path.First.Value;
                SetObjectToGrid(new Vector2(node.X, node.Y), false);
                replace.positionInGrid = new Vector2(node.X, node.Y);
                _spriteRenderer.sortingOrder = replace.CalculateUnitDepth();
                startPosotion = ConvertToUnityDimention(new Vector2(node.X, node.Y));
                path.RemoveFirst();
                // path.Last is non-null while any node remains, so this checks whether there is a
                // next node.
                if (path.Last != null)
                {
                    node = path.First.Value;
                    finishPosition = ConvertToUnityDimention(new Vector2(node.X, node.Y));
                    // Moving up the screen plays the back walk, and anything else plays the face
                    // walk. Play switches the state at once and the trigger is also set.
                    if (startPosotion.y < finishPosition.y)
                    {
		                animator.ResetTrigger("WalkFace");
                        animator.ResetTrigger("StopWalk");
                        animator.Play("WalkBack");
						animator.SetTrigger("WalkBack");
                    }
                    else
                    {
                        animator.ResetTrigger("StopWalk");
		                animator.ResetTrigger("WalkBack");

                        animator.Play("WalkFace");
                        animator.SetTrigger("WalkFace");
                    }

                    // Equal x leaves the facing as it was.
                    if (startPosotion.x < finishPosition.x)
                    {
                        Flip(true);
                    }
                    
                    else if (startPosotion.x > finishPosition.x)
                    {
                        Flip(true, true);
                    }
                    if (flying)
                    {
                        GetComponent<Renderer>().sortingOrder = 32767;
                    }
                }
                else
                {
                    IsWalked = false;
                    animator.ResetTrigger("WalkBack");
                    animator.ResetTrigger("WalkFace");
                    animator.SetTrigger("StopWalk");
                    return;
                }
            }
            time += Time.deltaTime * walkSpeed;
            // For example, halfway between nodes time is 0.5, so the parent sits at the midpoint.
            // Its z is kept.
            parentTransform.localPosition = new Vector3(Mathf.Lerp(startPosotion.x, finishPosition.x, time), Mathf.Lerp(startPosotion.y, finishPosition.y, time), parentTransform.localPosition.z);
        }
    }

    /// <summary>
    /// Start the walk from the current point to a random point.
    /// </summary>
    public void StartWalk(){
        try
        {
            walkStoped = false;
            var cells = unitIsland.cells;
            var rows = unitIsland.rows;
            IList<Vector2> pointJourney = new List<Vector2>();
            // The search box is clamped to 1..cells-1 and 1..rows-1. maxX and maxY hold the lower
            // bounds and minX and minY the upper ones. For example, walkCenter (3,3) with radius 5
            // covers 1 to 8 on both axes on a large island.
            var maxX = Mathf.Max((int)walkCenter.x - radius, 1);
            var maxY = Mathf.Max((int)walkCenter.y - radius, 1);
            var minX = Mathf.Min((int)walkCenter.x + radius, cells - 1);
            var minY = Mathf.Min((int)walkCenter.y + radius, rows - 1);
            for (int i = maxX; i <= minX; i++)
            {
                for (int j = maxY; j <= minY; j++)
                {
                    if (unitIsland.grid[i, j] == null) continue;
                    var newPoint = new Vector2(i, j);

                    // A cell qualifies when it exists, is not a wall, is not the unit's own cell,
                    // has a non-zero zone and holds no unit flagged as a walker.
                    var itsNotHere = replace.positionInGrid != newPoint;
                    var itsNotGrey = unitIsland.grid[i, j].zoneId != 0;
                    var units = unitIsland.grid[i, j].obj;
                    var for_walkers = false;
                    foreach (var u in units)
                    {
                        if (u.replace.isWalker) for_walkers = true;
                    }

                    if (!unitIsland.grid[i, j].isWall && itsNotHere && itsNotGrey && !for_walkers) pointJourney.Add(newPoint);
                }
            }
            // With no qualifying cell the unit stays idle, and a flying unit will retry next
            // frame.
            if (pointJourney.Count == 0) 
                return;
            var j1 = UnityEngine.Random.Range(0, pointJourney.Count);
            var p0 = new Vector2(replace.positionInGrid.x, replace.positionInGrid.y);
            var p1 = new Vector2(pointJourney[j1].x, pointJourney[j1].y);

            if (!unitIsland || unitIsland.aStar == null) return;
            path = unitIsland.aStar.Search(p0, p1, null);
            if (path == null)
                return;
            // Setting time to 1 makes the next Update start on the first path node.
            IsWalked = true;
            time = 1;
        }
        catch (Exception ex)
        {
            // Any exception while choosing a route is logged and the walk is stopped.
            CustomLogger.DebugLogger.Error (this, "(Catched exception in Walk): " + ex);
            StopWalk ();
        }

    }
    /// <summary>
    /// Unlike StartWalk, this does no cell checks and catches no exceptions. A failed search raises
    /// NOTFINDPATH and leaves IsWalked unchanged.
    /// </summary>
    public void WalkTo(Vector2 gridPosition){
        var p0 = new Vector2(replace.positionInGrid.x, replace.positionInGrid.y);
        var p1 = new Vector2(gridPosition.x, gridPosition.y);
        path = unitIsland.aStar.Search(p0, p1, null);
        if (path != null)
        {
            IsWalked = true;
            time = 1;
        }
        else
        {
            HandlerChangeState(WalkState.NOTFINDPATH);
        }
    }
    
    public bool IsPointNear(Vector2 targetPosition)
    {
        var p0 = new Vector2(replace.positionInGrid.x, replace.positionInGrid.y);
        var p1 = new Vector2(targetPosition.x, targetPosition.y);
        // These are absolute differences, so both axes must be within radius. For example, from
        // (10,10) with radius 5, (15,12) is near and (16,10) is not.
        var distX = Mathf.Max(p0.x - p1.x, p1.x - p0.x);
        var distY = Mathf.Max(p0.y - p1.y, p1.y - p0.y);
        return distX <= radius && distY <= radius;
    }
    /// <summary>
    /// Start the walk  from the current point to the destination point  and stay on the destination point.
    /// </summary>
    /// <param name="gridPosition">Destination point.</param>
    public void WalkToAndStay(Vector2 gridPosition){
    	// Does nothing during the tutorial.
    	if (WorldManager.instance.worldState == WorldState.TUTORIAL)
    	{
    		return;
    	}
        var localReplash = GetComponent<Replace>();
        if (localReplash != null)
        {
            WalkTo(gridPosition);
        } else
        {
            CustomLogger.DebugLogger.Log (this, ("Replace is null"));
        }
    }

    /// <summary>
    /// Stop the walk.
    /// </summary>
    public void StopWalk()
    {
        walkStoped = true;
        IsWalked = false;
        animator.ResetTrigger("WalkBack");
        animator.ResetTrigger("WalkFace");
        animator.SetTrigger("StopWalk");
        // Exceptions from clearing are ignored, such as a null path left by a failed search.
        try
        {
            path.Clear();
        }
        catch { }
    }

    /// <summary>
    /// "Eye of the Citizen" (Flip current unit).
    /// </summary>
    public void Flip(bool needCustomRotate = false, bool right = false)
    {
        // facingLeft toggles on every call, but the actual scale comes from Replace.ScaleX. Update
        // calls Flip(true) for rightward moves and Flip(true, true) for leftward ones.
        facingLeft = !facingLeft;
        if (needCustomRotate)
        {
            Replace.ScaleX(transform, right);
            return;
        }
        Replace.ScaleX(transform, false);
    }

    private void ResetRestAnimation()
    {
        animator.SetInteger("NumberOfRestAnimation", 0);
    }

    /// <summary>
    /// Converts grid cells to isometric local coordinates: x is -(y-x)*0.44175/2 and y is
    /// -(y+x)*0.24225/2, using truncated absolute values. For example, cell (2,0) gives (0.44175,
    /// -0.24225).
    /// </summary>
    private static Vector2 ConvertToUnityDimention(Vector2 position)
    {
        float x = (((int)Mathf.Abs(position.y) - (int)Mathf.Abs(position.x)) * 0.44175f) / 2;
        float y = (((int)Mathf.Abs(position.y) + (int)Mathf.Abs(position.x)) * 0.24225f) / 2;
        return new Vector2(-x, -y);
    }
    
    public void SetWalkSpeed(float newSpeed)
    {
        walkSpeed = newSpeed;
    }

    // it's searching for (radius^2) portion in island and return the vector, which has no walls on it
    public Vector2 FindEmptySpace (bool up, Vector2 curTarget, int radius = 5){

        // Up shifts the corner by -radius, and down shifts it by +radius. x is clamped above at
        // cells - 1, y at rows - 1, and both below at 0. For example, target (10,10) with radius
        // 2 and up set scans from (10,10) back to (8,8).
        int offset = up ? -1 : 1;
        var x = (int)curTarget.x + offset * radius;
        var y = (int)curTarget.y + offset * radius;
        // check bounds
        if (x < 0)
            x = 0;
        if (y < 0)
            y = 0;
        if (x > unitIsland.cells - 1)
            x = unitIsland.cells - 1;
        if (y > unitIsland.rows - 1)
            y = unitIsland.rows - 1;
        var endPos = new Vector2(x, y);
        if (!up)
        {
            // swap each other
            var p = curTarget;
            curTarget = endPos;
            endPos = p;
        }
        curTarget  = new Vector2(curTarget.x + offset * 0, curTarget.y + offset * 0);
        endPos     = new Vector2(endPos.x + offset * 0, endPos.y + offset * 0);
        // In both branches the first argument is the smaller corner and the second the larger.
        return GetVectorFromCycle (endPos, curTarget, up);
    }

    /// <summary>
    /// Scans x in the outer loop and y in the inner loop, forward when up is false and backward
    /// otherwise. Returns the first non-wall cell, or Vector2.zero when none is found.
    /// </summary>
    public Vector2 GetVectorFromCycle (Vector2 beginPos, Vector2 endPos, bool up)
    {
        if (!up)
        {
            for (int i_x = ((int)beginPos.x); i_x <= endPos.x ; i_x++)
            {
                for (int i_y = ((int)beginPos.y); i_y <= endPos.y; i_y++)
                    
                {
                    if (unitIsland == null) continue;
                    if (!unitIsland.grid [i_x, i_y].isWall)
                    {
                        return new Vector2 (i_x, i_y);
                    }
                }
            }
        }
        else // going down to up
        {
            for (var i_x = ((int)endPos.x); i_x >= beginPos.x  ; i_x--)
            {
                for (var i_y = ((int)endPos.y); i_y >= beginPos.y; i_y--)
                    
                {
                    if (unitIsland == null) continue;
                    if (!unitIsland.grid [i_x, i_y].isWall)
                    {
                        return new Vector2 (i_x, i_y);
                    }
                }
            }
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Moves the unit's entry between the grid's object lists. ClearNode removes it from its
    /// current or old cell, then it is added once to the target cell. positionInGrid ends unchanged
    /// here, and Update assigns it after this call.
    /// </summary>
    public void SetObjectToGrid(Vector2 targetPosition, bool save)
    {
        var unit = GetComponent<Unit>();
        var localReplash = unit.replace;
        if (localReplash != null)
        {
            
            var temp = localReplash.positionInGrid;
            ClearNode();
            var i = (int)targetPosition.x;
            var j = (int)targetPosition.y;
            if (!unitIsland.grid [i, j].obj.Contains (unit))
            {
                unitIsland.grid [i, j].obj.Add (unit);
            }
            if (!save)
                return;
            var temp2 = temp;
            localReplash.positionInGrid = targetPosition;
            localReplash.positionInGrid = temp2;
        }
        else
        {
            CustomLogger.DebugLogger.Log (this, ("Replace is null"));
        }
    }
    /// <summary>
    /// Clears the node.
    /// </summary>
    public void ClearNode()
    {
        var unit = GetComponent<Unit>();
        if (unit.replace != null)
        {
            var p = unit.replace.positionInGrid;
            var i = (int) p.x;
            var j = (int) p.y;
            if (unitIsland.grid [i, j].obj.Contains (unit))
            {
                unitIsland.grid [i, j].obj.Remove (unit);
                return;
            }

            p = unit.replace.oldPositionInGrid;
            i = (int) p.x;
            j = (int) p.y;
            if (unitIsland.grid [i, j].obj.Contains (unit))
            {
                unitIsland.grid [i, j].obj.Remove (unit);
            }
        }
        else
        {
            CustomLogger.DebugLogger.Log (this, ("Replace is null"));
        }
    }
}
