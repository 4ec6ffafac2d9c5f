/// <summary>
/// Units notified through OnMoveToStore; the interface is internal to its assembly.
/// </summary>
interface IStorableUnit
{
    void OnMoveToStore();
}
