/// <summary>
/// Statistic channels; none comes last, so zero means advertising, not none.
/// </summary>
public enum StatisticType
{
    advertising,
    total,
    actions,
    objects,
    session,
    FB,
    crafts,
    unityads,
    none
}
