/// <summary>
/// Tip text for any quest id is always an empty string.
/// </summary>
public static class QuestTextDecoder
{
    public static string GetTipText(string questId)
    {
        return string.Empty;
    }
}
