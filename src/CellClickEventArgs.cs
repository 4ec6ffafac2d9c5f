/*
 * Carries the mouse button and the grid row and column of a clicked cell.
 */
using System;

public class CellClickEventArgs : EventArgs {
    public int button { get; set; }
    public int Row { get; set; }
    public int Col { get; set; }
}
