/*
 * Contract for the player's on-screen panel: it hands out the panel's objects and presenters,
 * turns an item sid into a position in UI or pixel units, and updates counters, highlights and
 * visibility. FillPositions returns an IEnumerator, so an implementation can spread its work over
 * frames when started as a Unity coroutine, and callers should not rely on the positions before it
 * completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Интерфейс горизонтальной левой панели игрока
/// </summary>
public interface UserInterfacePanel
{
    /// <summary>
    /// Возвращает верхнюю панель
    /// </summary>
    GameObject GetTopPanelGameObject();

    /// <summary>
    /// Возвращает объекты презентеров расположенных на верхней панели !В ОПРЕДЕЛЕННОМ ПОРЯДКЕ!
    /// </summary>
    SalesPresenter GetSalesPresenter();
    /// <summary>
    /// Quest presenter of the top panel, alongside the sales presenter above it and the friends
    /// presenter below it.
    /// </summary>
    QuestsPresenter GetQuestsPresenter();
    /// <summary>
    /// Friends presenter, the last of the three top-panel presenter getters.
    /// </summary>
    FriendsPresenter GetFriendsPresenter();

    /// <summary>
    /// Возвращает объект кнопки остановки
    /// </summary>
    GameObject GetStopButton();

    /// <summary>
    /// Возвращает подсказку для покупки
    /// </summary>
    PurchaseTip GetPurchaseTip();

    /// <summary>
    /// Возвращает позицию в локальных координатах камеры относительно виртуального расширения UI системы
    /// </summary>
    Vector3 GetPosition(int sid);

    /// <summary>
    /// Возвращает позицию в локальных координатах камеры относительно системы пикселей
    /// </summary>
    Vector3 GetPixelPosition(int sid);

    /// <summary>
    /// Возвращает список объектов расположенных на нижней панели
    /// </summary>
    GameObject[] GetBottomGroupObjectsList();

    /// <summary>
    /// Возвращает объекты презентеров расположеных по центру в зоне квеста на верхней панели
    /// </summary>
    GameObject[] GetQuestsGroupObjectsList();

    /// <summary>
    /// Удаляет счетчик в нижнем левом углу дуги на складе
    /// </summary>
    void RemoveStockBuildingsCounter();

    /// <summary>
    /// Проверяет достижения
    /// </summary>
    void CheckAchLabel(int count);

    /// <summary>
    /// Проверяет коллекции
    /// </summary>
    void CheckCollectionsCounter(int count);

    /// <summary>
    /// Подсвечивает иконку домика
    /// </summary>
    void HomeButtonLightning(bool isLightning);

    /// <summary>
    /// Открывает или закрывает панель
    /// </summary>
    void Show(bool isVisible);

    /// <summary>
    /// запоняет все объекты позициями для анимации в классе OpenWindoeFromPanel
    /// </summary>
    IEnumerator FillPositions();

    /// <summary>
    /// Фактически определяет видимость подобъектов исходя из количества разблокированных и уже показанных улучшений
    /// </summary>
    void Refresh();

    /// <summary>
    /// canShow decides whether the advertising icon is shown.
    /// </summary>
    void ShowAdsIcon(bool canShow);
    /// <summary>
    /// isShow decides whether the sale flags are displayed.
    /// </summary>
    void ShowSalesFlags(bool isShow);
}
