/*
 * A tip that sets a localized title and, when the base's hash has a "text" entry, stores it and
 * shows it through the virtual SetText, so subclasses can reformat it.
 */
using System;
using LitJson;
using UnityEngine;

public class TipWindow : Tip
{
    public UILabel labelText;
    public UILabel titleText;

    public string Text
    {
        get;
        set;
    }

    public override void Initialize(params object[] args)
    {
        base.Initialize(args);
        titleText.text = Lang.localeDictionary["flash:1404809873565"];
        if (hash.ContainsKey("text"))
        {
            Text = hash["text"].ToString();
            this.SetText(Text);
        }
    }

    public virtual void SetText(String text)
    {
        labelText.text = text;
    }
}
