/// <summary>
/// Named curve kinds; Default is zero and so the value of any unset field.
/// </summary>
public enum CurveType
{
    Default,
    FlyAway,
    DropDown,
}
