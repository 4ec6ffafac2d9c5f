/*
 * Fills the help window's text labels from the locale dictionary and opens it with a half-second
 * scale-up from zero. Only the window id reaches the base class; any contentParams passed in are
 * dropped.
 */
using System.Collections;
using UnityEngine;

public class PetHelpWindow : Window {
	[SerializeField] private UILabel helpTextLocale;
	[SerializeField] private UILabel task1TextLocale;
	[SerializeField] private UILabel task2TextLocale;
	[SerializeField] private UILabel task3TextLocale;
	[SerializeField] private UILabel task4TextLocale;
	[SerializeField] private UILabel task5TextLocale;
	[SerializeField] private UILabel task4Item1TextLocale;
	[SerializeField] private UILabel task4Item2TextLocale;
	[SerializeField] private UILabel task4Item3TextLocale;

    protected override void Initialization() {
    	helpTextLocale.text = Lang.localeDictionary["flash:1382952380254"];
    	task1TextLocale.text = Lang.localeDictionary["flash:1532527468425"];
    	task2TextLocale.text = Lang.localeDictionary["flash:1532527504560"];
    	task3TextLocale.text = Lang.localeDictionary["flash:1532527562025"];
    	task4TextLocale.text = Lang.localeDictionary["flash:1532527606984"];
    	task5TextLocale.text = Lang.localeDictionary["flash:1532527682815"];
    	task4Item1TextLocale.text = Lang.localeDictionary["flash:1532527734735"];
    	task4Item2TextLocale.text = Lang.localeDictionary["flash:1532527899494"];
    	task4Item3TextLocale.text = Lang.localeDictionary["flash:1532527861358"];
    }

    public override void OpenWindow(int id, Hashtable contentParams) {
    	// Initialization is called directly after the base open, before the scale animation
    	// starts.
    	base.OpenWindow(id, null);
		Initialization();
        iTween.ScaleFrom(
        	gameObject,
        	iTween.Hash(
        		"scale", Vector3.zero, 
        		"time", 0.5f));
    }

    public override void CloseWindow(bool CascadeClose = false) {
    	base.CloseWindow(CascadeClose);
    }
}
