/// <summary>
/// Anything with a readable and settable integer sort order.
/// </summary>
public interface ISortable
{
    int SortOrder { get; set; }
}
