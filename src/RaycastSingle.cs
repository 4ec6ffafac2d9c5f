/*
 * Turns the pointer position, or the screen centre, into a whole-number cell on the island under
 * it. A ray against the World layer gives a world point. A Ground-layer 2D collider at that point
 * supplies the island, and the point is made relative to it. The point is then converted to cell
 * axes and clamped to the island's cells and rows. Every failed step returns (0,0), which cannot
 * be told apart from cell (0,0). The last island found is kept in the static _island.
 */
using UnityEngine;

public class RaycastSingle
{
    private static Ray rayGridPos;
    private static RaycastHit hitGridPos;

    public static Vector3 pointGridPos;

    private static Collider2D tempHit2D;
    private static Collider2D hit2D;
    public static Island _island;

    public static Vector2Int GetPositionInGrid(bool center = false)
    {
        var viewport = new Vector3(0.5f, 0.5f, 0);
        var screenPoint = Camera.main.ViewportToScreenPoint(viewport);

        // With center set, the tap is ignored and the viewport centre is used.
        Vector3 clickPoint = center ? screenPoint : Input.mousePosition;

        rayGridPos = Camera.main.ScreenPointToRay(clickPoint);
        if (Physics.Raycast(rayGridPos, out hitGridPos, Mathf.Infinity, 1 << LayerMask.NameToLayer("World")))
            pointGridPos = hitGridPos.point;
        else return new Vector2Int();

        // hit2D is static, so it only changes when the overlap test finds a collider.
        tempHit2D = Physics2D.OverlapPoint(pointGridPos, 1 << LayerMask.NameToLayer("Ground"));
        if (tempHit2D != null)
            hit2D = tempHit2D;
        else return new Vector2Int();

        if (hit2D != null)
        {
            if (hit2D.transform != null) pointGridPos -= hit2D.transform.position;
        }
        else
        {
            return new Vector2Int();
        }

        // Relative point (0.44175, -0.24225) gives x = -1 + 1 = 0 and y = -1 - 1 = -2, so the
        // result below is (2, 0).
        float x = pointGridPos.y/0.24225f + pointGridPos.x/0.44175f;
        float y = pointGridPos.y/0.24225f - pointGridPos.x/0.44175f;

        Island island = null;

        if (hit2D != null)
            island = hit2D.GetComponent<Island>();
        else
        {
            Debug.Log("hit2d is null");
            return new Vector2Int();
        }

        int width = 0;
        int height = 0;

        if (island != null)
        {
            width = island.cells;
            height = island.rows;
        }
        else
        {
            Debug.Log("island is null");
            return new Vector2Int();
        }

        // Clamping keeps y in [-cells, 0] and x in [-rows, 0]. After Abs and truncation, result.x
        // lies in 0..cells and result.y lies in 0..rows, both ends included.
        if (y > 0)
            y = 0;
        else if (y < -width)
            y = -width;

        if (x > 0)
            x = 0;
        else if (x < -height)
            x = -height;

        var result = new Vector2(Mathf.Abs(y), Mathf.Abs(x));

        var result2Int = new Vector2Int();
        result2Int.x = (int)result.x;
        result2Int.y = (int)result.y;

        // Set only when a cell was actually resolved.
        _island = island;

        return result2Int;
    }
}
