/*
 * Routes panel button presses. OpenWindow plays a click, drops the press when WindowManager's
 * queue is not empty, and otherwise maps the OpenWindowFromPanel value to an action. Most values
 * queue a window type. Purchase values open the helper's purchase window for a Sid. The calendar,
 * game rating and friend panel go through their own controllers. The read-only properties each
 * return one fixed enum value.
 */
using UnityEngine;

public class ButtonManager : MonoBehaviour
{

    /// <summary>
    /// The click plays before the queue check, so a press is still heard when it is ignored.
    /// </summary>
    public void OpenWindow(OpenWindowFromPanel openWindow)
    {
        SoundManager.Instance.PlaySingle("Click");
        // A press that comes while anything is in the window queue is dropped, not queued behind
        // it.
        if (!WindowManager.instance.IsQueueEmpty())
        {
            return;
        }
        switch (openWindow)
        {
            // OpenShopNew and OpenShop both open ShopWindowNew.
            case OpenWindowFromPanel.OpenShopNew:
                WindowManager.instance.AddWindowToQueue<ShopWindowNew>(WindowPriority.Normal);
                break;
            case OpenWindowFromPanel.OpenShop:
                WindowManager.instance.AddWindowToQueue<ShopWindowNew>(WindowPriority.Normal);
                break;
            case OpenWindowFromPanel.OpenCloseSettingsWindow:
                // Settings is the only window here queued at OverOtherWindows priority.
                WindowManager.instance.AddWindowToQueue<SettingsWindow>(WindowPriority.OverOtherWindows);
                break;
            case OpenWindowFromPanel.OpenStock:
                WindowManager.instance.AddWindowToQueue<StockWindow>(WindowPriority.Normal);
                break;
            case OpenWindowFromPanel.OpenMap:
                WindowManager.instance.AddWindowToQueue<TravelWindow>(WindowPriority.Normal);
                break;
            case OpenWindowFromPanel.OpenCalendar:
                // The calendar is not queued directly: StartInit queues CalendarWindowView at
                // EndOfQueue and fills in the current month.
                CalendarWindowController.instance.StartInit();
                break;
            case OpenWindowFromPanel.OpenAchivementWindow:
                WindowManager.instance.AddWindowToQueue<AchivementWindow>(WindowPriority.Normal);
                break;
            case OpenWindowFromPanel.OpenCollectionWindow:
                WindowManager.instance.AddWindowToQueue<CollectionWindow>(WindowPriority.Normal);
                break;

            // Each purchase entry passes a Sid to the helper; OpenCookiesPurchase maps to
            // Sid.WorkerEnergy.
            case OpenWindowFromPanel.OpenBankCoins:
                WindowManager.instance.helper.OpenPurchaseWindow(Sid.Coin, WindowPriority.Normal);
                break;
            case OpenWindowFromPanel.OpenBankGems:
                WindowManager.instance.helper.OpenPurchaseWindow(Sid.Gem, WindowPriority.Normal);
                break;
            case OpenWindowFromPanel.OpenWorkerPurchase:
                WindowManager.instance.helper.OpenPurchaseWindow(Sid.Worker, WindowPriority.Normal);
                break;
            case OpenWindowFromPanel.OpenCookiesPurchase:
                WindowManager.instance.helper.OpenPurchaseWindow(Sid.WorkerEnergy, WindowPriority.Normal);
                break;
            case OpenWindowFromPanel.OpenEnergyPurchase:
                WindowManager.instance.helper.OpenPurchaseWindow(Sid.Energy, WindowPriority.Normal); break;

            case OpenWindowFromPanel.OpenShipWindow:
                WindowManager.instance.AddWindowToQueue<ShipWindow>(WindowPriority.Normal);
                break;
            case OpenWindowFromPanel.OpenTreasureHelpWindow:
                WindowManager.instance.AddWindowToQueue<TerritoryHelpWindow>(WindowPriority.Normal);
                break;

            // The friend panel is toggled directly, bypassing the window queue.
            case OpenWindowFromPanel.SwitchFriendPanel:
                InterfaceManager.instance.SwitchFriendPanel();
                break;

            case OpenWindowFromPanel.OpenChestBonusWindow:
                WindowManager.instance.AddWindowToQueue<ChestBonusWindow>(WindowPriority.Normal);
                break;
            
            case OpenWindowFromPanel.OpenGameRatingWindow:
                OpenGameRatingWindow();
                break;
        }
    }

    private void OpenGameRatingWindow()
    {
        GameRatingManager.instance.OpenWindow();
    }

    /// <summary>
    /// These properties hold no state; each returns the constant that OpenWindow switches on, and
    /// values with no case do nothing.
    /// </summary>
    public OpenWindowFromPanel openShopNew { get { return OpenWindowFromPanel.OpenShopNew; } }
    public OpenWindowFromPanel openShop { get { return OpenWindowFromPanel.OpenShop; } }
    public OpenWindowFromPanel openCloseSettingsWindow { get { return OpenWindowFromPanel.OpenCloseSettingsWindow; } }
    public OpenWindowFromPanel openStock { get { return OpenWindowFromPanel.OpenStock; } }
    public OpenWindowFromPanel openMap { get { return OpenWindowFromPanel.OpenMap; } }
    public OpenWindowFromPanel openCalendar { get { return OpenWindowFromPanel.OpenCalendar; } }
    public OpenWindowFromPanel openAchivementWindow { get { return OpenWindowFromPanel.OpenAchivementWindow; } }
    public OpenWindowFromPanel openCollectionWindow { get { return OpenWindowFromPanel.OpenCollectionWindow; } }
    public OpenWindowFromPanel openBankCoins { get { return OpenWindowFromPanel.OpenBankCoins; } }
    public OpenWindowFromPanel openBankGems { get { return OpenWindowFromPanel.OpenBankGems; } }
    public OpenWindowFromPanel openWorkerPurchase { get { return OpenWindowFromPanel.OpenWorkerPurchase; } }
    public OpenWindowFromPanel openCookiesPurchase { get { return OpenWindowFromPanel.OpenCookiesPurchase; } }
    public OpenWindowFromPanel openEnergyPurchase { get { return OpenWindowFromPanel.OpenEnergyPurchase; } }
    public OpenWindowFromPanel openShipWindow { get { return OpenWindowFromPanel.OpenShipWindow; } }
    public OpenWindowFromPanel openTreasureHelpWindow { get { return OpenWindowFromPanel.OpenTreasureHelpWindow; } }
    public OpenWindowFromPanel switchFriendPanel { get { return OpenWindowFromPanel.SwitchFriendPanel; } }
    public OpenWindowFromPanel openChestBonusWindow { get { return OpenWindowFromPanel.OpenChestBonusWindow; } }
    public OpenWindowFromPanel openGameRatingWindow { get { return OpenWindowFromPanel.OpenGameRatingWindow; } }
}
