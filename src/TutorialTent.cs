/// <summary>
/// The tutorial phase of placing the tent: confirming the place finishes it.
/// </summary>
public class TutorialTent
{
    public void ConfirmButtonClicked()
    {
        TutorialController.instance.TutorialUnitClick();
    }
}
