public class StockAddEventArgs : System.EventArgs
{
    public int SID { get; set; }
    public int Count { get; set; }
}
