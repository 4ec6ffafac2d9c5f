/// <summary>
/// Contract for objects that react to a press starting and ending.
/// </summary>
public interface IClickable
{
    void MouseDown();
    void MouseUp();
}
