/*
 * Draws a unit's footprint as a grid of cell sprites under this object and tints each cell by
 * whether its spot is free. CreateGrid must follow DeleteGrid, as RotateUnit.UpdateGrid does,
 * because it replaces the arrays without destroying the old cells; UpdateGrid then colors the
 * cells from a placement array.
 */
using UnityEngine;

public class UnitCellGrid : MonoBehaviour
{
    GameObject cell; 
    GameObject[] cellGrid;
    SpriteRenderer[] cellGridSprites;
    int currentCellLenght;
    private int _width;
    private int _lenght;

    public void CreateGrid(int lenght, int width)
    {
        _width = width;
        _lenght = lenght;

        if (cell == null)
        {
            cell = PrefabsManager.instance.cell;
        }

        currentCellLenght = lenght * width;

        cellGrid = new GameObject[currentCellLenght];
        cellGridSprites = new SpriteRenderer[currentCellLenght];

        int iteratorBuf = 0;
        int iteratorWidth = 0;

        Vector2 v2 = Vector2.zero;

        for (int i = 0; i < lenght; i++)
        {
            for (int j = 0; j < width; j++)
            {
                GameObject _cell = Instantiate(cell);
                cellGrid[iteratorBuf] = _cell;
                _cell.transform.parent = transform;
                _cell.transform.localPosition = v2;
                _cell.transform.localRotation = Quaternion.Euler(Vector3.zero);

                SpriteRenderer renderer = _cell.GetComponent<SpriteRenderer>();
                cellGridSprites[iteratorBuf] = renderer;

                // Each cell steps (-0.22, -0.12) along its row, and row r starts at (0.22 * r,
                // -0.12 * r): row 0 runs (0, 0), (-0.22, -0.12), and row 1 starts at (0.22,
                // -0.12).
                v2 += new Vector2(-0.22f, -0.12f);
                iteratorBuf++;
            }

            iteratorWidth++;
            v2 = new Vector2(0.22f * iteratorWidth, -0.12f * iteratorWidth);
        }
    }

    public void DeleteGrid()
    {
        for (int i = 0; i < currentCellLenght; i++)
        {
            Destroy(cellGrid[i]);
        }
        cellGrid = null;
        cellGridSprites = null;
        currentCellLenght = 0;
    }

    public void UpdateGrid(bool[,] canPlace)
    {
        for (int i = 0; i < _lenght; i++)
        {
            for (int j = 0; j < _width; j++)
            {
                // Cell i, j is stored at i * _width + j. The bound check skips every cell once
                // DeleteGrid has set the count to 0, and canPlace must cover _lenght by _width
                // entries.
                if (i * _width + j < currentCellLenght)
                {
                    cellGridSprites[i * _width + j].color = canPlace[i, j] == true ? new Color(0, 1, 0, 0.4f) : new Color(1, 0, 0, 0.4f);
                }
            }
        }
    }
}
