/*
 * Once Handle is called, the next window close moves the main camera over the unit: x from the
 * unit, y four below its parent, z -6, over 2 s, unless an iTween already runs on the camera. The
 * handler then unsubscribes itself.
 */
using UnityEngine;

public class CameraTipController : TipController
{
	public Unit unit;
	public string ID;

	QuestWindow qw;

	bool flag = true;

    public void Initialize(Unit unit)
	{
		this.unit = unit;
	}
	
	public override void Handle(object param = null, string sid = "")
	{
		Window.OnCloseWindow += questCloseHandler;
	}
    public override void UnHandle()
	{
		Window.OnCloseWindow -= questCloseHandler;
		Destroy(this);
	}

	void handle()
	{
		GameObject go = Camera.main.gameObject;
		if(go.GetComponent<iTween>() == null)
		{
			iTween.MoveTo(go, iTween.Hash( "x", unit.transform.position.x , "y", unit.transform.parent.transform.position.y - 4 ,"z", -6, "time", 2.0f) );
			go.AddComponent<RejectTween>();
		}
		 	
	}

	void questCloseHandler(Window wnd, bool CascadeClose)
	{
		handle();
		Window.OnCloseWindow -= questCloseHandler;

	}
}
