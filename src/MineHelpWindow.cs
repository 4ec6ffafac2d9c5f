/*
 * Help window that fills its labels from the Lang locale table and scales in from zero when
 * opened. Closing it queues a MineWindow with sid "3088", so the mine window comes back after the
 * help.
 */
using UnityEngine;
using System.Collections;

public class MineHelpWindow : Window
{
	[SerializeField]
	private UILabel helpTextLocale;	
	[SerializeField]
	private UILabel task1TextLocale;	
	[SerializeField]
	private UILabel task2TextLocale;	
	[SerializeField]
	private UILabel task3TextLocale;	
	[SerializeField]
	private UILabel horoshoLocale;	

	protected override void Initialization()
	{
		helpTextLocale.text = Lang.localeDictionary["flash:1382952380254"];
		task1TextLocale.text = Lang.localeDictionary["flash:1512380312807"];
		task2TextLocale.text = Lang.localeDictionary["flash:1512380970549"];
		task3TextLocale.text = Lang.localeDictionary["flash:1512381132351"];
		horoshoLocale.text = Lang.localeDictionary["flash:1382952380298"];
	}
	
	public override void OpenWindow(int id, System.Collections.Hashtable contentParams)
	{
		// contentParams is ignored and null is passed to the base.
		base.OpenWindow(id, null);
		Initialization();
		iTween.ScaleFrom(this.gameObject, iTween.Hash("scale",Vector3.zero,"time",0.5f));
	}

    public override void CloseWindow(bool CascadeClose = false) 
    {
    	base.CloseWindow(CascadeClose);
    	
		// The sid value is passed as a string, not a number.
		Hashtable WindowContentParams = new Hashtable() {
			{ "sid", "3088" },
		};
        WindowManager.instance.AddWindowToQueue<MineWindow>(WindowPriority.Normal, WindowContentParams);
    }
}
