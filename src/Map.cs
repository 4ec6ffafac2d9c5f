using System;

/// <summary>
/// Editor grid of zone ids, indexed [row, column]; every write raises MapBlockSetEvent.
/// </summary>
public class Map {

    public event EventHandler<SetMapBlockEventArgs> MapBlockSetEvent;

    public int[,] Grid { get; private set; }
    public int MapWidth { get; private set; }
    public int MapHeight { get; private set; }

    public int[,] CreateMap(int width, int height) {
        MapWidth = width;
        MapHeight = height;
        Grid = new int[height, width];
        return Grid;
    }

    public void SetMapBlock(int col, int row, int id) {
        Grid[row, col] = id;
        if (MapBlockSetEvent != null)
            MapBlockSetEvent(this, new SetMapBlockEventArgs { ID = id, Row = row, Col = col });
    }
}
