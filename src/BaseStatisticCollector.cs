/// <summary>
/// An empty class that declares no fields, methods or behavior.
/// </summary>
public class BaseStatisticCollector
{
}
