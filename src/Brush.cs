/// <summary>
/// Editor brush: the base one sets only the clicked cell.
/// </summary>
public class Brush {

    public virtual void putMarker(Map map, int col, int row, int marker) {
        map.SetMapBlock(col, row, marker);
    }
}
