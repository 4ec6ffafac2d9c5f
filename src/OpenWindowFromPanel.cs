/*
 * Panel button actions, mostly opening windows, numbered from 1 so zero names none; the explicit
 * numbers keep each value fixed if members are reordered.
 */
using UnityEngine;

public enum OpenWindowFromPanel
{
    OpenShopNew = 1,
    OpenShop = 2,
    OpenCloseSettingsWindow = 3,
    OpenStock = 4,
    OpenMap = 5,
    OpenCalendar = 6,
    OpenAchivementWindow = 7,
    OpenCollectionWindow = 8,
    OpenBankCoins = 9,
    OpenBankGems = 10,
    OpenWorkerPurchase = 11,
    OpenCookiesPurchase = 12,
    OpenEnergyPurchase = 13,
    OpenShipWindow = 14,
    OpenTreasureHelpWindow = 15,
    SwitchFriendPanel = 16,
    OpenChestBonusWindow = 17,
    OpenGameRatingWindow = 18,
}
