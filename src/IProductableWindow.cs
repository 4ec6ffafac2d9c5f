/// <summary>
/// Window that gives its pressable items by key, their count and its scroll view.
/// </summary>
public interface IProductableWindow
{
    IPressableItem ProdItem(int key);
    int ProdItemsCount { get; }
    UIScrollView ScrollView { get; }
}
