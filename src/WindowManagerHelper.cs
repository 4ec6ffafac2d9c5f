/*
 * Holds the game's window-opening rules. Each public method takes a material sid, a window kind or
 * sale data and decides which window class to queue on WindowManager.instance, at what priority
 * and with what Hashtable of parameters. OpenPurchaseWindow routes a shortage to the bank, the
 * worker shop or the purchase window, and raises ValuesNotEnough for currencies and energy.
 * OpenSimpleWindow builds the localized title and message. OpenSimpleAndPurchaseWindows clears the
 * queue, shows that simple window and highlights stock items that produce the missing material.
 * The remaining methods queue confirm, speed, bank, zone and sale windows, and SalesManager state
 * decides which sale window is used.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

using CustomLogger;
using LitJson;
using UnityEngine;

public class WindowManagerHelper
{
    #region ValuesNotEnough

    /// <summary>
    /// Raised with "Coins", "Gems" or "Energy" when a shortage is handled. The empty default
    /// handler lets OnValuesNotEnough invoke it with no subscribers and no null check.
    /// </summary>
    public static event Action<string> ValuesNotEnough = delegate(string a) { };

    #endregion

    /// <summary>
    /// Открыть окно покупки, биржи, магазина воркеров
    /// </summary>
    public void OpenPurchaseWindow(int sid, WindowPriority priority = WindowPriority.Normal, Hashtable table = null)
    {
		// A table passed by the caller is used as is, so it must already carry what the target
		// window reads. Only the default table gets materialSid and the storage title, which needs
		// sid to be a storage key.
		if (table == null) {
			table = new Hashtable {
				{ "materialSid", sid},
				{ "title", GameData.instance.jsonData["storage"][sid.ToString()]["title"].ToString()}
			};
		}

        switch (sid)
        {
            //Открытие банка, когда не хватает монет/гемов
            case 26:
            case 27:
                // Within this case, the sid equal to Sid.Coin gets "Coins" and the other gets
                // "Gems". Hashtable.Add throws if a caller's table already holds "currency".
                string currency = sid == Sid.Coin
                    ? "Coins"
                    : "Gems";
                table.Add("currency", currency);
                WindowManager.instance.AddWindowToQueue<BankWindow>(priority, table);
				OnValuesNotEnough (currency);
                break;
            
            //Открытие магазина воркеров, если нет в наличии
            case 150:
            case 177:
                WindowManager.instance.AddWindowToQueue<PurchaseWorkersWindow>(priority, table);
                break;
            
            default:
				// Energy raises the shortage event before the pack check, so the event fires even
				// when no purchase window opens.
				if (sid == Sid.Energy) {
					OnValuesNotEnough ("Energy");
				}
                //Открытие окна покупки
                int packCount = GameData.GetScriptableObject<PurchaseItemsDataModel>().GetItemPacks(sid.ToString()).Count;
                // No packs for the material means no purchase window. The two sids below trigger a
                // fallback action on another unit instead, and then the method logs and returns.
                if (packCount <= 0)
                {
                    //если энергию не получилось открыть, значит кликнули на оффер молота
                    if (sid == 3459)
                    {
						Unit servator = UnitsManager.instance.FindBySid(3378, false, false);
						if (servator != null) {
							servator.OnHelp (false);
						}
                    }
                    //если энергию не получилось открыть, значит кликнули на оффер котла
                    if (sid == 3559)
                    {
						Unit catapult = UnitsManager.instance.FindBySid(3366, false, false);
						if(catapult != null){
							catapult.OnHelp (true);
						}else{
							// When that unit is not found on the map, the shop is opened at its
							// sid instead.
							Helper.GoToShop("3366");
						}
                    }
                    CustomLogger.DebugLogger.Log(this, "Для материала " + sid + " не найдено паков. Окно не будет открыто.",
                        LogColor.BlueViolet);
                    return;
                }
                // Only one PurchaseWindow is queued at a time, so a second request while one is
                // waiting is dropped.
                if (!WindowManager.instance.IsWindowInQueue<PurchaseWindow>())
                {
                    
                        WindowManager.instance.AddWindowToQueue<PurchaseWindow>(priority, table);
                    

                   
                }
                break;
        }
    }

    private static void OnValuesNotEnough(string type)
    {
        ValuesNotEnough(type);
    }

    /// <summary>
    /// Открыть простое окно
    /// </summary>
    public void OpenSimpleWindow(int sid = 0,
        WindowPriority priority = WindowPriority.Normal, Hashtable table = null,
        SimpleWindowType windowType = SimpleWindowType.Default)
    {
        // A request made while a SimpleWindow is already queued is dropped, along with its table.
        if (WindowManager.instance.IsWindowInQueue<SimpleWindow>())
            return;
        // Text is built only when no table is given, and a caller's table reaches the window
        // unchanged.
        if (table == null)
        {
			table = new Hashtable
			{
			    {"title", Lang.localeDictionary["quests:558:title"]}
			};

			// The listed sids pick a fixed message and ignore windowType. Every other sid goes on
			// to the windowType switch.
			switch (sid)
			{
			case 177:
				table.Add("message", Lang.localeDictionary["flash:1477932834197"]);
				break;
			case 150:
				table.Add("message", Lang.localeDictionary["flash:1477932856873"]);
				break;
			case 28:
			    table.Add("message", Lang.localeDictionary["storage:28:description"]);
			    break;
			case 26:
			    table.Add("message", Lang.localeDictionary["flash:1382952379746"]);
			    break;
			case 27:
			    table.Add("message", Lang.localeDictionary["flash:1382952379749"]);
			    break;
			case 249:
			    table.Add("message", Lang.localeDictionary["flash:1382952379907"]);
			    break;
			case 34:
			    table.Add("message", Lang.localeDictionary["flash:1477932332732"]);
			    break;
			default:
				switch (windowType)
				{
				case SimpleWindowType.Default:
				    // For a sid that is not in storage, the message is the generic text alone,
				    // with no material title.
				    if (GameData.instance.jsonData["storage"].Keys.Contains(sid.ToString()))
				    {
				        table.Add("message", Lang.localeDictionary["flash:1477932342555"] + " " + GameData.instance.jsonData["storage"][sid.ToString()]["title"]);
				    }
				    else
				    {
				        table.Add("message", Lang.localeDictionary["flash:1477932342555"]);
				    }
				    break;

				//для заполнения пачки кормом для птиц
				case SimpleWindowType.BirdsHelp:
					// Cases that call Clear replace the default title set above. The others keep
					// that title and only add a message.
					table.Clear();
				    table.Add("title", Lang.localeDictionary["flash:1404809873565"]);
				    table.Add("message", Lang.localeDictionary["quests:353:missions:1:description"]);
				    break;
				
				//всплывашка участка
				case SimpleWindowType.Territory:
				    table.Add("message", Lang.localeDictionary["flash:1382952379745"]);
				    break;
				
				//нет уровня для крафта материала
				case SimpleWindowType.LevelCraft:
				case SimpleWindowType.LevelPlant:
					table.Clear();
				    table.Add("title", Lang.localeDictionary["flash:1477577124581"]);
					table.Add("message", windowType == SimpleWindowType.LevelCraft
				        ? Lang.localeDictionary["flash:1477577350619"]
				        : Lang.localeDictionary["flash:1477577134068"]);
				    // incomeSprite is added only when sid is a storage key, so an unknown sid
				    // shows no icon.
				    if (GameData.instance.jsonData["storage"].Keys.Contains(sid.ToString()))
				    {
				        table.Add("incomeSprite", sid.ToString());
				    }
				    break;
				
				//нет нужного уровня для открытия окна
				case SimpleWindowType.LevelLow:
					table.Clear();
				    table.Add("title", Lang.localeDictionary["flash:1478015738627"]);
					table.Add("message",Lang.localeDictionary["flash:1477577124581"]);
				    if (GameData.instance.jsonData["storage"].Keys.Contains(sid.ToString()))
				    {
				        table.Add("incomeSprite", sid.ToString());
				    }
				    break;
				
				//не получен подарок
				case SimpleWindowType.Gift:
					table.Clear();
				    table.Add("title", Lang.localeDictionary["flash:1478015738627"]);
				    table.Add("message", Lang.localeDictionary["flash:1478015746994"]);
				    break;
				
				//список для заполнения строения
				case SimpleWindowType.Stock:
				    table.Add("message", Lang.localeDictionary["flash:1478013075052"]);
				    break;
				
				//окно магазина
				case SimpleWindowType.Shop:
					table.Clear();
				    table.Add("title", Lang.localeDictionary["flash:1382952379765"]);
				    table.Add("message", Lang.localeDictionary["flash:1486549134174"]);
					// Unlike the level cases, Shop adds incomeSprite without checking storage.
					table.Add("incomeSprite", sid.ToString());
				    break;
				
				//всплывашка с сообщением об обновлении
				case SimpleWindowType.Update:
					table.Clear();
				    // Update reads the title straight from storage, so sid must be a storage key
				    // here.
				    table.Add("title", GameData.instance.jsonData["storage"][sid.ToString()]["title"].ToString());
					table.Add("message",Lang.localeDictionary["flash:1476959403791"]);
				    break;
				
				//ошибка при выборе окна
				case SimpleWindowType.WindowError:
				    table.Add("message", Lang.localeDictionary["flash:1482768979666"]);
				    break;
				
				//ошибки сети
				case SimpleWindowType.ClearCache:
					table.Clear();
				    table.Add("title", Lang.localeDictionary["flash:1478015738627"]);
					//сообщение о проблемах с ассетами
				    table.Add("message", Lang.localeDictionary["flash:1482426293195"]);
				    break;
				case SimpleWindowType.Reload:
					table.Clear();
				    table.Add("title", Lang.localeDictionary["flash:1478015738627"]);
				    table.Add("message", Lang.localeDictionary["flash:1482426349314"]);
				    break;
				
				//письмо оцените приложение
				case SimpleWindowType.MessageCallback:
					table.Clear();
				    table.Add("title", Lang.localeDictionary["flash:1478015738627"]);
				    table.Add("message", Lang.localeDictionary["flash:1484123078428"]);
				    break;
				
				//задержка между отправкой сообщений
				case SimpleWindowType.MessageDelay:
				    table.Add("message", Lang.localeDictionary["flash:1484125452692"]);
				    break;
				
				//неправильный e-mail
				case SimpleWindowType.WrongMail:
				    table.Add("message", Lang.localeDictionary["flash:1484125322612"]);
				    break;
				
				//инвентарь заполнен
				case SimpleWindowType.InventoryIsFull:
				    table.Add("message", Lang.localeDictionary["flash:1484153386071"]);
				    break;
				
				//письмо не получилось отправить
				case SimpleWindowType.Error:
					table.Clear();
				    table.Add("title", Lang.localeDictionary["flash:1478015738627"]);
				    table.Add("message", Lang.localeDictionary["flash:1484122989406"]);
				    break;

                case SimpleWindowType.TradingPortHelp:
                    table.Clear();
                    table.Add("title", Lang.localeDictionary["flash:1404809873565"]);
                    table.Add("incomeSprite", sid.ToString());
                    table.Add("message", Lang.localeDictionary["flash:1490001923500"]);
                    break;
				}
				break;
			}
        }
        // Every path that does not return early queues exactly one SimpleWindow at the given
        // priority.
        WindowManager.instance.AddWindowToQueue<SimpleWindow>(priority, table);
    }

    /// <summary>
    /// Открытие простого окна и окна покупки
    /// </summary>
    public void OpenSimpleAndPurchaseWindows(int sid = 0, WindowPriority simplePriority = WindowPriority.Count)
    {
        /*Определяем приоритет открытия простого окна*/
        if (simplePriority == WindowPriority.Count)
        {
            // WindowPriority.Count means no priority was chosen. With an empty queue the simple
            // window gets Normal. Otherwise Sid.Coin or Sid.Gem get OverOtherWindows and any other
            // sid gets High; for example, a busy queue and Sid.Gem give OverOtherWindows.
            if (WindowManager.instance.IsQueueEmpty())
                simplePriority = WindowPriority.Normal;
            else
                simplePriority = sid == Sid.Coin || sid == Sid.Gem
                    ? WindowPriority.OverOtherWindows
                    : WindowPriority.High;
        }

        var purchasePriority = WindowPriority.OverOtherWindows;
        // The queue is cleared only after the priority check, because that check reads whether the
        // queue was empty.
        WindowManager.instance.ClearQueue();

        OpenSimpleWindow(sid, simplePriority);

        var sids = new List<string>();
        // Holds the material sids listed as producers of this sid. For an unlisted sid the list
        // stays empty and no stock highlighting happens.
        if (GameData.instance.materialsProductors.ContainsKey(sid.ToString()))
            sids = GameData.instance.materialsProductors[sid.ToString()];

        // Only producers that Stock reports as available are kept, and the query runs lazily
        // inside the foreach.
        var availableSids = sids.Where(materialSid => Stock.instance.CheckMaterial(int.Parse(materialSid)));
        foreach (var pairSid in availableSids)
        {
            // A StockWindow is queued at High only for an Energy-type producer and only if none is
            // open yet. GetWindow below is still called for every producer.
            if (!WindowManager.instance.IsWindowOpen<StockWindow>() &&
                GameData.instance.jsonData["storage"][pairSid]["type"].ToString() == "Energy")
                WindowManager.instance.AddWindowToQueue<StockWindow>(WindowPriority.High, null);

            var stockWindow = WindowManager.instance.GetWindow<StockWindow>();
            stockWindow.Highlight(int.Parse(pairSid), true);
            // Once any producer is highlighted, the purchase priority drops from OverOtherWindows
            // to High.
            purchasePriority = WindowPriority.High;
        }
        // The purchase window is not queued here; the sid and the chosen priority are handed to
        // the SimpleWindow instance.
        SimpleWindow.instance.SetPurchaseActionParams(sid, purchasePriority, null);
    }

    /// <summary>
    /// Открытие окна подтверждения для доната
    /// </summary>
	public void OpenConfirmWindow(ConfirmWindow.ConfirmWindowDelegate confirmDelegate, int sid = Sid.Gem, int count = 1)
    {
		// The prompt is skipped and the delegate runs at once when the NeedOpenConfirmWindow
		// preference is 0 or count is zero or less. The cast expects the stored object to be a
		// boxed int.
		if((int)SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.NeedOpenConfirmWindow) == 0 || count <= 0)
		{
			confirmDelegate ();
			return;
		}
		var table = new Hashtable
		{
		    {"sid", sid.ToString()},
		    {"count", count.ToString()},
		    {"delegate", confirmDelegate}
		};
		WindowManager.instance.AddWindowToQueue<ConfirmWindow>(WindowPriority.OverOtherWindows, table);
    }

	/// <summary>
	/// This overload always queues the confirm window, with no preference or count check.
	/// </summary>
	public void OpenConfirmWindow(ConfirmWindow.ConfirmWindowDelegate confirmDelegate, bool isGoHomeBtn)
	{
		var table = new Hashtable
		{
		    {"isHomeBtn", isGoHomeBtn},
		    {"delegate", confirmDelegate}
		};
		WindowManager.instance.AddWindowToQueue<ConfirmWindow>(WindowPriority.OverOtherWindows, table);
	}

	/// <summary>
	/// Открытие испытания скоростью
	/// </summary>
	/// <param name="startTime">Начальное время</param>
	/// <param name="finishTime">Конечное время</param>
	public void OpenSpeedWindow(int startTime, int finishTime)
	{
		// Both times are passed through unchanged, and the window reads them from the table under
		// these keys.
		var table = new Hashtable
		{
			{"startTime", startTime},
			{"finishTime", finishTime}
		};
		WindowManager.instance.AddWindowToQueue<SpeedWindow>(WindowPriority.Normal, table);
	}

	/// <summary>
	/// Открытие испытания скоростью
	/// </summary>
	/// <param name="startTime">Начальное время</param>
	/// <param name="finishTime">Конечное время</param>
	public void OpenSpeedWindowExtended(int startTime, int finishTime)
	{
		var table = new Hashtable
		{
			{"startTime", startTime},
			{"finishTime", finishTime}
		};
		WindowManager.instance.AddWindowToQueue<SpeedWindowExtended>(WindowPriority.Normal, table);
	}

	public void OpenBankWindowSpecial(string currency)
	{
		var table = new Hashtable
		{
			{"currency", currency}
		};
		WindowManager.instance.AddWindowToQueue<BankWindowSpecial>(WindowPriority.OverOtherWindows, table);
	}

    public void OpenZoneWindow(int clickedZoneSid)
    {
        JsonData storageData = GameData.instance.jsonData["storage"][clickedZoneSid.ToString()];
        // Takes the storage keys the zone requires and keeps those of type "Zones" that are not
        // yet in zonesData. Each one becomes a SimpleWindow table holding that required zone's
        // title.
        var queryResult =
            storageData["require"].Keys.Where(requireMaterial => GameData.instance.jsonData["storage"][requireMaterial]["type"].ToString() == "Zones").Where(requireMaterial => !WorldManager.instance.zonesData.ContainsKey(requireMaterial)).Select(requireMaterial => GameData.instance.jsonData["storage"][requireMaterial]["title"].ToString()).
                             Select
                             (
                                 zoneTitle =>
                                 new Hashtable
                                 {{"title", zoneTitle},
                                  {"message", Lang.localeDictionary["flash:1382952380332"]}}
                             );
        // Only the first unmet required zone is shown before the method returns, and the lazy
        // query is not evaluated past it. With no unmet zone, the zone window opens.
        foreach (var tableStorage in queryResult)
        {
            WindowManager.instance.AddWindowToQueue<SimpleWindow>(WindowPriority.Normal, tableStorage);
            return;
        }
        Hashtable table = new Hashtable
        {{"zoneSid", clickedZoneSid.ToString()}};
        WindowManager.instance.AddWindowToQueue<OpenZoneWindow>(WindowPriority.Normal, table);
    }

    private static void ClosePromoAndOpenWindow<WindowType>(Hashtable table) where WindowType :Window
    {
        // An open PromoWindow is closed first, and then the target window is queued at High.
        if (WindowManager.instance.IsWindowOpen<PromoWindow>())
            WindowManager.instance.GetWindow<PromoWindow>().CloseWindow(false);

        WindowManager.instance.AddWindowToQueue<WindowType>(WindowPriority.High, table);
    }

    /// <summary>
    /// Метод для открытия окна действия из любого места
    /// </summary>
    public void OpenActionWindow(string actionId)
    {
        // actionId is looked up directly, with no presence check.
        var sales = SalesManager.Instance._actionsArchive[actionId];
        Hashtable table = new Hashtable
        {
	        {"saleId", sales.sid}
        };

        // The type string comes from the JSON section named by sales.type, at key sales.sid.
        var type = GameData.instance.jsonData[sales.type][sales.sid]["type"].ToString();

        // Sid-specific windows take precedence over the type: first building actions, then the
        // mira and winter actions, and only then Premium, Referal or the generic promo window.
        if (SalesManager.Instance.sidsForBuildingActions.Contains(sales.sid))
        {
            ClosePromoAndOpenWindow<BuildingSaleWindow>(table);
        }
        else if (SalesManager.Instance.miraAction == sales.sid)
        {
            ClosePromoAndOpenWindow<MiraWindow>(table);
        }
        else if (SalesManager.Instance.winterAction == sales.sid)
        {
            ClosePromoAndOpenWindow<WinterPromoWindow>(table);
        }
        else
        {
            if (SalesManager.Instance.StringToActionType(type) == ActionType.Premium)
            { 
                ClosePromoAndOpenWindow<PremiumSaleWindow>(table);
            }
            else if (SalesManager.Instance.StringToActionType(type) == ActionType.Referal)
            {
                ClosePromoAndOpenWindow<LinkSaleWindow>(table);
            }
            else
            {
                PromoWindow promoWindow = WindowManager.instance.GetWindow<PromoWindow>();
                // If GetWindow returns no PromoWindow instance, the generic action opens nothing.
                if (!promoWindow)
                    return;

                if (WindowManager.instance.IsWindowOpen<PromoWindow>())
                {
                    // An open promo window is updated in place for this action unless canOpenScale
                    // is false. The non-null sale objects are then reset to unit scale.
                    if (promoWindow.canOpenScale == false)
                        return;

                    promoWindow.UpdateWindow(sales.sid, SalesManager.Instance.StringToActionType(type));
                    foreach (GameObject obj in promoWindow.tempSales.Where(obj => (UnityEngine.Object) obj != (UnityEngine.Object) null))
                        obj.transform.localScale = Vector3.one;
				} else {
					// Only a newly queued PromoWindow gets actionType in its table as the raw
					// string; the open-window path passes the parsed ActionType instead.
					table.Add("actionType", type);
					WindowManager.instance.AddWindowToQueue<PromoWindow> (WindowPriority.Normal, table);
				}
			}
        }
    }

}
