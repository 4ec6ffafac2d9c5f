/// <summary>
/// Plain record of one offer: id, category, start time in seconds and bought flag.
/// </summary>
public class SalesItem
{
	public string sid;
	public string type;

	public int startTime;
	public bool buyed;

	public SalesItem (string sid, int startTime, bool buyed, string type)
	{
		this.sid = sid;
		this.type = type;
		this.startTime = startTime;
		this.buyed = buyed;
	}
}
