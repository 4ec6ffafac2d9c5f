/// <summary>
/// Items whose buttons can be set to ok or closed, or reset.
/// </summary>
public interface IItem
{
    void SetButtonOk();
    void SetButtonClosed();
    void ResetButtons();
}
