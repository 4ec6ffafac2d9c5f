/*
 * Event data for one map cell write: the zone id, row and column.
 */
using System;

public class SetMapBlockEventArgs : EventArgs {
    public int ID { get; set; }
    public int Row { get; set; }
    public int Col { get; set; }
}
