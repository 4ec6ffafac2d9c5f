using UnityEngine;

/// <summary>
/// Структура показателя которая позволяет объявлять индикаторы в инспекторе
/// </summary>
[System.Serializable]
public struct IndicatoValuesToSetInTheInspector
{
    /// <summary>
    /// Название индикатора, должно совпадать с названием в аниматоре а так же учитывать лейблу в иерархии
    /// </summary>
    [Header("Должно совпадать с названием в аниматоре")]
    public string name;
    /// <summary>
    /// Значение на старте
    /// </summary>
    public int startValue;
}
