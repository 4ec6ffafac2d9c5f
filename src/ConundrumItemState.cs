/// <summary>
/// Display states of a conundrum item: question, silhouette or correct.
/// </summary>
public enum ConundrumItemState
{
    Question,
    Silhouette,
    Correct
}
