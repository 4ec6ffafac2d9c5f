/*
 * Drives the editor's tile grid: it owns a Map, builds one clickable cell object per tile, and
 * keeps each cell's colour in step with the map. Clicks go through the selected brush into
 * Map.SetMapBlock, whose MapBlockSetEvent calls mapIdSetHandler to recolour the cell. Initialize
 * must run before CreateNewMap, which uses the map that Initialize creates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapContainer : MonoBehaviour {

    /// <summary>
    /// Id painted by a left click; it is read when the click arrives, not when the cells are built.
    /// </summary>
    public int selectedID;
    public Brush selectedBrush;

    public GameObject cellPrefab { get; protected set; }
    public Map map { get; protected set; }
    public CellEdit[,] Cells { get; protected set; }

    /// <summary>
    /// The caller's own dictionary object, so ids it adds later still get their colours.
    /// </summary>
    private Dictionary < int, Color > idColor;

    public void Initialize(Dictionary < int, Color > idColor, GameObject cell) {
        this.idColor = idColor;
        this.cellPrefab = cell;

        map = new Map();
        map.MapBlockSetEvent += mapIdSetHandler;

        selectedBrush = new RadiusBrush(1);
    }

    public void CreateNewMap(int width, int height, Map mapOld = null) {

        CellEdit[] cells = GetComponentsInChildren < CellEdit > ();

        if (cells != null) {
            for (int i = 0; i < cells.Length; i++) {
                Destroy(cells[i].gameObject);
            }
        }

        int[, ] emptyMap = map.CreateMap(width, height);

        Cells = new CellEdit[map.MapHeight, map.MapWidth];

        Vector2 startPosition = Vector2.zero;

        int rowCount = 0;
        for (uint i = 0; i < width; i++) {
            for (int j = 0; j < height; j++) {

                GameObject go = Instantiate(cellPrefab, startPosition, Quaternion.identity);
                CellEdit newCell = go.GetComponent < CellEdit > ();

                newCell.Initialize((int) i, j);
                newCell.transform.parent = this.transform;
                // Each column steps down-left by (-22, -12); column 1 starts at (22, -12), so its
                // row 1 cell lands at (0, -24).
                startPosition += new Vector2(-22, -12);

                // Left button (0) paints selectedID with the current brush, right button (1)
                // paints 0, and other buttons do nothing.
                newCell.CellClickedEvent += ((object o, CellClickEventArgs e) => {
                    if (e.button == 0) {
                        selectedBrush.putMarker(map, e.Col, e.Row, this.selectedID);
                    } else if (e.button == 1) {
                        selectedBrush.putMarker(map, e.Col, e.Row, 0);
                    }
                });

                Cells[j, i] = newCell;
            }
            rowCount++;
            startPosition = new Vector2(22 * rowCount, -12 * rowCount);
        }

        if (mapOld != null) {
            // Copies old ids, ending a row at the old width or on an error, and stopping once the
            // row index reaches the old height.
            for (int i = 0; i < height; i++) {
                for (int j = 0; j < width; j++) {
                    try {
                        if (j < mapOld.MapWidth) {
                            map.SetMapBlock(i, j, mapOld.Grid[i, j]);
                        } else {
                            break;
                        }
                    } catch {
                        break;
                    }
                }
                if (i >= mapOld.MapHeight) {
                    break;
                }
            }
        }
    }

    private void mapIdSetHandler(object obj, SetMapBlockEventArgs e) {
        try {
            if (idColor.ContainsKey(e.ID)) {
                Cells[e.Row, e.Col].color = idColor[e.ID];
            } else {
                // Ids without a colour entry show as half-transparent black.
                Cells[e.Row, e.Col].color = new Color(0, 0, 0, 0.5f);
            }
        } catch (Exception ex) {
            Debug.LogError($"MapContainer.mapIdSetHandler: {ex.Message}");
        }
    }
}
