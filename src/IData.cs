/// <summary>
/// Contract for data objects that write themselves out through Write.
/// </summary>
public interface IData
{
    void Write();
}
