/// <summary>
/// The layer the tutorial's speech bubbles live on (TalkDialogManager puts them under it); it has
/// no content of its own.
/// </summary>
public class TutorialWindow : Window
{
}
