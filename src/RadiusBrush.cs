/// <summary>
/// Brush that sets every grid cell within Radius steps, counted across plus down, of the clicked
/// cell to the marker.
/// </summary>
public class RadiusBrush : Brush {

    public int Radius { get; set; }

    public RadiusBrush(int radius) {
        this.Radius = radius;
    }

    public override void putMarker(Map map, int col, int row, int marker) {

        bool res = putWithCheck(map, col, row, marker);

        // Radius 1 paints only the centre, and an off-grid centre paints nothing. Radius 2 paints
        // 1+3+5+3+1 = 13 cells.
        if (!res || Radius < 2) {
            return;
        }

        for (int i = 0; i <= Radius; i++) {
            for (int row1 = (-(Radius - i)); row1 <= Radius - i; row1++) {
                putWithCheck(map, col + i, row + row1, marker);
                putWithCheck(map, col - i, row + row1, marker);
            }
        }

    }

    private bool putWithCheck(Map map, int col, int row, int marker) {
        if (col < 0 || row < 0) {
            return false;
        }

        if (row < map.MapHeight && col < map.MapWidth) {
            map.SetMapBlock(col, row, marker);
        } else
            return false;
        return true;
    }

}
