/*
 * Describes one statistics event: type, controller, action, item id and count.
 */
using System;


public class StatData
{
    public StatisticType StatType { get; set; }
    public string Controller { get; set; }
    public string Action { get; set; }
    public string Sid { get; set; }
    public int CountStat { get; set; }
}
