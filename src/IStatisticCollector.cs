/*
 * Statistics collector with one-time setup, then starting and stopping of collection.
 */
using UnityEngine;

public interface IStatisticCollector
{
    void Initialize();
    void StartCollect();
    void StopCollect();
}
