/*
 * Help dialog for the chemical laboratory that fills five labels from locale keys on every opening
 * and then scales in. While it is open, the particle effect of ChemicalLaboratoryWindow's
 * ChemicalColb is stopped, and CloseWindow plays it again.
 */
using System.Collections;
using UnityEngine;

public class ChemicalHelpWindow : Window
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
    private UILabel task4TextLocale;

    protected override void Initialization()
    {
        helpTextLocale.text = Lang.localeDictionary["flash:1382952380254"];
        task1TextLocale.text = Lang.localeDictionary["flash:1528900185946"];
        task2TextLocale.text = Lang.localeDictionary["flash:1528900233834"];
        task3TextLocale.text = Lang.localeDictionary["flash:1528900263161"];
        task4TextLocale.text = Lang.localeDictionary["flash:1528900367482"];
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);

        Initialization();

        iTween.ScaleFrom(
            gameObject,
            iTween.Hash("scale", Vector3.zero, "time", 0.5f)
        );

        // Stop here and Play in CloseWindow are paired, so the laboratory's particles pause only
        // while the help is shown.
        WindowManager.instance.GetWindow<ChemicalLaboratoryWindow>().ChemicalColb.particles.Stop();
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);

        WindowManager.instance.GetWindow<ChemicalLaboratoryWindow>().ChemicalColb.particles.Play();
    }
}
