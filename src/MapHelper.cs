/*
 * Converts between the editor grid and a JSON file through one lazily created instance. SaveMap
 * writes the ids column by column (index col*height+row) with Json.NET, and LoadMap reads them
 * with LitJSON and reorders them row by row (row*width+col), the layout MapEditor.LoadMap expects.
 */
using System;
using System.IO;
using UnityEngine;
using LitJson;

public class MapHelper {

    private static MapHelper _instance = null;

    private MapHelper() { }

    public static MapHelper Instance {
        get {
            if (_instance == null) {
                _instance = new MapHelper();
            }
            return _instance;
        }
    }

    public MapSave LoadMap(string path) {

        #region Reading JSON file
        // Read or parse errors are not caught here and reach the caller.
        StreamReader sr = new StreamReader(path);
        string jsonString = string.Empty;

        while (!sr.EndOfStream) {
            jsonString += sr.ReadLine();
        }
        sr.Close();
        #endregion

        #region Parsing JSON
        JsonData data = JsonMapper.ToObject(jsonString);

        MapSave ms = new MapSave();

        ms.mapWidth = Int32.Parse(data["mapWidth"].ToString());
        ms.mapHeight = Int32.Parse(data["mapHeight"].ToString());

        int[] savedArray = JsonMapper.ToObject < int[] > (data["mapArray"].ToJson());
        // savedArray must hold at least width*height ids, or the copy below goes out of range.
        int[] mapArray = new int[savedArray.Length];
        for (int j = 0; j < ms.mapHeight; j++) {
            for (int i = 0; i < ms.mapWidth; i++) {
                // Example with width 3 and height 2: cell (column 1, row 0) sits at file index 2
                // and lands at index 1.
                mapArray[(j * ms.mapWidth) + i] = savedArray[(i * ms.mapHeight) + j];
            }
        }
        ms.mapArray = mapArray;

        ms.modelName = data["modelName"].ToString();

        // Each vector must be stored as an object with x, y and z entries.
        ms.objPosition = parseVector3(data["objPosition"]);
        ms.objRotation = parseVector3(data["objRotation"]);
        ms.objScale = parseVector3(data["objScale"]);
        #endregion

        return ms;
    }

    public void SaveMap(string path, int[, ] mapGrid, int mapWidth, int mapHeight, GameObject mapModel) {
        MapSave sMap = new MapSave();

        sMap.mapWidth = mapWidth;
        sMap.mapHeight = mapHeight;
        sMap.modelName = mapModel.name;
        sMap.objPosition = mapModel.transform.position;
        sMap.objScale = mapModel.transform.localScale;
        sMap.objRotation = mapModel.transform.eulerAngles;

        sMap.mapArray = new int[mapHeight * mapWidth];
        for (int j = 0; j < mapHeight; j++) {
            for (int i = 0; i < mapWidth; i++) {
                // mapGrid is indexed [row, column]; the file stores whole columns one after
                // another.
                sMap.mapArray[(i * mapHeight) + j] = mapGrid[j, i];
            }
        }

        // Serialization runs outside the try, so its errors still reach the caller; only errors
        // from writing the file are logged.
        string jsonMap = Newtonsoft.Json.JsonConvert.SerializeObject(sMap, Newtonsoft.Json.Formatting.None,
            new Newtonsoft.Json.JsonSerializerSettings { ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore });
        try {
            // FileMode.Create replaces any existing file.
            using (FileStream file = File.Open(path, FileMode.Create)) {
                StreamWriter writer = new StreamWriter(file);
                writer.Write(jsonMap);
                writer.Close();
            }
        } catch (Exception ex) {
            Debug.LogError($"MapHelper.SaveMap: {ex.Message}");
        }
    }

    #region Private methods
    private Vector3 parseVector3(JsonData data) {
        return new Vector3() {
            x = float.Parse(data["x"].ToString()),
                y = float.Parse(data["y"].ToString()),
                z = float.Parse(data["z"].ToString())
        };
    }
    #endregion
}

/// <summary>
/// Its property names are the JSON keys LoadMap reads, since Json.NET writes them unchanged.
/// </summary>
public class MapSave {
    public string modelName {
        get;
        set;
    }
    public Vector3 objPosition {
        get;
        set;
    }
    public Vector3 objScale {
        get;
        set;
    }
    public Vector3 objRotation {
        get;
        set;
    }
    public int mapWidth {
        get;
        set;
    }
    public int mapHeight {
        get;
        set;
    }
    public int[] mapArray {
        get;
        set;
    }
}
