using UnityEngine;

/// <summary>
/// Базовый класс данных об объекте
/// </summary>
public class TravelingItemDataBase
{
    /// <summary>
    /// Sid
    /// </summary>
    public int Sid { get; set; }
    /// <summary>
    /// Название
    /// </summary>
    public string Title { get; set; }
    /// <summary>
    /// Картинка
    /// </summary>
    public Sprite Sprite { get; set; }
}

/// <summary>
/// Класс данных о предмете который нужно обменять
/// </summary>
public class TravelingExchangeNeedItemData : TravelingItemDataBase
{
    /// <summary>
    /// Сколько этого предмета у игрока
    /// </summary>
    public int HaveItemCount { get; set; }
    /// <summary>
    /// Сколько этого предмета нужно
    /// </summary>
    public int NeedItemCount { get; set; }
}

/// <summary>
/// Класс данных о получаемом предмете
/// </summary>
public class TravelingExchangeReceiveItemData : TravelingItemDataBase
{
    /// <summary>
    /// Сколько этого предмета получается
    /// </summary>
    public int ReceiveItemCount { get; set; }

    /// <summary>
    /// Сколько этого предмета нужно для получения нужного количества
    /// </summary>
    public int NeedItemCount { get; set; }

    /// <summary>
    /// Картинка нужного предмета
    /// </summary>
    public Sprite NeedItemSprite { get; set; }
}

/// <summary>
/// Класс данных об обмене
/// </summary>
public class TravelingExchangeItemData
{
    /// <summary>
    /// Название обмена
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// Данные о предмете который нужно обменять
    /// </summary>
    public TravelingExchangeNeedItemData NeedItemData { get; set; }
    /// <summary>
    /// Данные о получаемом предмете
    /// </summary>
    public TravelingExchangeReceiveItemData ReceiveItemData { get; set; }
}
