/*
 * Front end of the grid editor: Awake attaches and initializes a MapContainer, and the other
 * methods clear the grid, rebuild it from a MapSave, or pass it to MapHelper for writing. Every
 * change goes through Map.SetMapBlock, so cells recolour through the container's handler.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapEditor : MonoBehaviour {

    public int MapWidth, MapHeight;
    public GameObject cellPrefab;
    public Dictionary < int, Color > IDColor;
    public GameObject MapObject;

    public MapContainer mapCont { get; private set; }

    void Awake() {
        IDColor = new Dictionary < int, Color > ();
        // Id 0 takes the prefab's own colour, so erased cells look like fresh ones; cellPrefab
        // must be assigned before Awake runs.
        IDColor.Add(0, cellPrefab.GetComponent < SpriteRenderer > ().color);

        MapContainer mC = this.gameObject.AddComponent < MapContainer > ();
        this.mapCont = mC;
        this.mapCont.selectedID = 0;

        mapCont.Initialize(this.IDColor, cellPrefab);
    }

    public void ResetMap() {
        for (int j = 0; j < mapCont.map.MapHeight; j++) {
            for (int i = 0; i < mapCont.map.MapWidth; i++) {
                mapCont.map.SetMapBlock(i, j, 0);
            }
        }
    }

    public void LoadMap(MapSave ms) {

        int width = ms.mapWidth;
        int height = ms.mapHeight;
        MapWidth = width;
        MapHeight = height;

        mapCont.CreateNewMap(width, height, mapCont.map);

        // Temp var, so i won't read reverted column from JSON file
        int currentIndex = 0;

        // mapArray is row-major here: cell (column i, row j) sits at j*width+i, so with width 3
        // cell (2, 1) reads index 5.
        for (int j = 0; j < height; j++) {
            for (int i = 0; i < width; i++) {
                int newID = ms.mapArray[currentIndex];
                mapCont.map.SetMapBlock(i, j, newID);
                currentIndex++;
            }
        }

        // If this was saved model, set up saved position, scale and rotation
        MapObject.transform.position = ms.objPosition;
        MapObject.transform.localScale = ms.objScale;
        MapObject.transform.eulerAngles = ms.objRotation;
    }

    public void SaveMap(string path) {
        MapHelper.Instance.SaveMap(path, mapCont.map.Grid, mapCont.map.MapWidth, mapCont.map.MapHeight, MapObject);
    }
}
