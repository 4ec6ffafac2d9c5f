/*
 * Tuning for one pet indicator: its start value, reward interval, decrease interval and decrease
 * percentage.
 */
using UnityEngine;

/// <summary>
/// Unlike IndicatoValuesToSetInTheInspector, this struct is not marked [System.Serializable], so
/// Unity will not show or save it as an inspector field.
/// </summary>
public struct PetIndicatorValues
{
    /// <summary>
    /// Название индикатора, должно совпадать с названием в аниматоре а так же учитывать лейблу в иерархии
    /// </summary>
    public string name;
    /// <summary>
    /// Значение на старте
    /// </summary>
    public int startValue;
    /// <summary>
    /// Тайм инервал для повышения какого либо дейлика при условии, что индикатор больше 50%
    /// </summary>
    public float timeBetweenRewardUpdates;
    /// <summary>
    /// Частота уменьшения индикатора
    /// </summary>
    public float timeBetweenDecreases;
    /// <summary>
    /// Процент на сколько необходимо уменьшалть индикатор
    /// </summary>
    public float decreasePercent;
}
