/// <summary>
/// Panel actions confirm, rotate, cancel and delete, plus Subscribe and Unsubscribe, which are
/// meant to be called as a pair.
/// </summary>
public interface IPanelEvents
{
    void Confirm();
    void Rotate();
    void Cancel();
    void Delete();
    void Subscribe();
    void Unsubscribe();
}
