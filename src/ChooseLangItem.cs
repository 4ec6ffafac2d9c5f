/*
 * A language option row: its tick shows when langCode matches the current language, checked on
 * Start and each OnEnable, and Start also passes the current language to the window. SetLang
 * selects this option in the window and shows its tick.
 */
using UnityEngine;

public class ChooseLangItem : MonoBehaviour {

	public string langCode;
	public GameObject tick;
	
	// Use this for initialization
	void Start () {
		if(langCode == Lang.GetCurrLanguage())
		{
			ChooseLangWindow window = WindowManager.instance.GetWindow<ChooseLangWindow>();
			if(window)
			{
				window.SetLang(langCode);
			}
		}
		CheckTick();
	}

	void OnEnable()
	{
		CheckTick();
	}

	private void CheckTick()
	{
		if(langCode == Lang.GetCurrLanguage())
		{
			NGUITools.SetActive(tick, true);
		}
		else
		{
			NGUITools.SetActive(tick, false);
		}
	}
	
	public void SetLang()
	{
        ChooseLangWindow window = WindowManager.instance.GetWindow<ChooseLangWindow>();
        if (window)
        {
            window.SetLang(langCode);
        }
        NGUITools.SetActive(tick, true);   
	}
}
