/// <summary>
/// The tutorial phase of putting up the tent taken out of the stock: the replace panel's confirm button
/// shines as the tutorial's own, and confirming the tent's place there finishes the phase.
/// </summary>
public class TutorialTent
{
    public void MarkConfirmButton()
    {
        ConfirmReplacePanel.Instance.confirm.gameObject.AddComponent<TutorialConfirmBttn>().MarkWithArrow(true);
    }

    public void ConfirmButtonClicked()
    {
        TutorialController.instance.TutorialUnitClick();
    }
}
