/*
 * Places a short item grid horizontally by setting a SpringPanel's target x: grids with more than
 * four children snap to zero, and smaller grids get an offset worked out from the middle child's
 * widget width.
 */
using UnityEngine;

public class CenterItems : MonoBehaviour
{
    private const int CenterChildrenEdge = 4;

    public GameObject grid;
    public SpringPanel springPanel;
    public UIScrollView scroll;

    public void Center()
    {
        if (grid.transform.childCount > CenterChildrenEdge)
        {
            springPanel.target.x = 0f;
            return;
        }

        // Integer division runs before rounding, so 3 children give index 1 and 4 children give
        // index 2.
        int middleIndex = Mathf.RoundToInt(grid.transform.childCount / 2);
        int index = 0;
        Transform middleChild = null;
        foreach (Transform child in grid.transform)
        {
            if (index == middleIndex)
            {
                middleChild = child;
                break;
            }
            index++;
        }

        if (middleChild == null)
            return;

        UIWidget widget = middleChild.GetComponent<UIWidget>();
        if (widget == null)
            return;

        Bounds bounds = widget.CalculateBounds();
        // With extents.x 50 and 3 children: 50 * (5 - 3) + 25 = 125.
        float offsetX = bounds.extents.x * (CenterChildrenEdge + 1 - grid.transform.childCount) + bounds.extents.x / 2f;
        springPanel.target.x = offsetX;
        springPanel.enabled = true;
    }
}
