/*
 * Maps a help request, named by a controller and an action, to the unit action to perform and the
 * window to open. The two strings are joined as "controller:action" and matched exactly, so case
 * and spelling must agree. An unknown pair returns null rather than a default parameter, so
 * callers must check for null.
 */
using SearchUnit;

public class HelperFactory
{
	/// <summary>
	/// Each recognised pair sets both fields on a new object, and at most one of the two is
	/// anything other than Null.
	/// </summary>
	public static OnHelpParameterNew GetHelpParameter(string controller, string action)
	{
		OnHelpParameterNew onHelpParameterNew = new OnHelpParameterNew();
		// For controller "field" and action "harvest" the key is "field:harvest", which selects
		// Collect with no window.
		switch (controller + ":" + action) {
		case "field:harvest":
			onHelpParameterNew.ActionType = ActionEnum.Collect;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		case "field:plant":
			onHelpParameterNew.ActionType = ActionEnum.Craft;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		case "field:boost":
			onHelpParameterNew.ActionType = ActionEnum.Boost;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		// "box:storage" uses Default, not Collect like the other storage keys.
		case "box:storage":
			onHelpParameterNew.ActionType = ActionEnum.Default;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		// This pair opens the Toucans window and sets no unit action.
		case "gift:light":
			onHelpParameterNew.ActionType = ActionEnum.Null;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Toucans;
			break;
		// Every ":buy" pair (decor, building, wigwam, tribute, animal, tree, floors) opens the
		// shop window with no unit action.
		case "decor:buy":
			onHelpParameterNew.ActionType = ActionEnum.Null;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.ShopWindow;
			break;
		case "decor:move":
			onHelpParameterNew.ActionType = ActionEnum.Default;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		// "user:visit" and "user:state" both open LumiosHelp.
		case "user:visit":
			onHelpParameterNew.ActionType = ActionEnum.Null;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.LumiosHelp;
			break;
		case "user:guestkick":
			onHelpParameterNew.ActionType = ActionEnum.Null;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.GuestKickHelp;
			break;
		case "user:state":
			onHelpParameterNew.ActionType = ActionEnum.Null;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.LumiosHelp;
			break;
		case "user:load":
			onHelpParameterNew.ActionType = ActionEnum.Null;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.BackPack;
			break;
		// Building keys map directly to unit actions; "building:finished" reuses Upgrade, and
		// stock and storage both use Collect.
		case "building:boost":
			onHelpParameterNew.ActionType = ActionEnum.Boost;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		case "building:upgrade":
			onHelpParameterNew.ActionType = ActionEnum.Upgrade;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		case "building:crafting":
			onHelpParameterNew.ActionType = ActionEnum.Craft;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		case "building:stock":
			onHelpParameterNew.ActionType = ActionEnum.Collect;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		case "building:storage":
			onHelpParameterNew.ActionType = ActionEnum.Collect;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		case "building:buy":
			onHelpParameterNew.ActionType = ActionEnum.Null;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.ShopWindow;
			break;
		case "building:finished":
			onHelpParameterNew.ActionType = ActionEnum.Upgrade;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		case "wigwam:buy":
			onHelpParameterNew.ActionType = ActionEnum.Null;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.ShopWindow;
			break;
		case "wigwam:hire":
			onHelpParameterNew.ActionType = ActionEnum.Default;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		// These four pairs (techno:auto, resource:kick, resource:remove, stock:gift) are
		// recognised but set neither an action nor a window. They return a non-null parameter with
		// both fields Null, unlike an unknown pair.
		case "techno:auto":
			onHelpParameterNew.ActionType = ActionEnum.Null;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		case "resource:kick":
			onHelpParameterNew.ActionType = ActionEnum.Null;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		case "resource:remove":
			onHelpParameterNew.ActionType = ActionEnum.Null;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		case "mining:storage":
			onHelpParameterNew.ActionType = ActionEnum.Collect;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		case "stock:gift":
			onHelpParameterNew.ActionType = ActionEnum.Null;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		// Selling opens the Stock window, while "stock:exchange" opens the Collection window.
		case "stock:sell":
			onHelpParameterNew.ActionType = ActionEnum.Null;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Stock;
			break;
		case "stock:exchange":
			onHelpParameterNew.ActionType = ActionEnum.Null;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Collection;
			break;
		case "tribute:buy":
			onHelpParameterNew.ActionType = ActionEnum.Null;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.ShopWindow;
			break;
		case "tribute:upgrade":
			onHelpParameterNew.ActionType = ActionEnum.Upgrade;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		case "tribute:storage":
			onHelpParameterNew.ActionType = ActionEnum.Collect;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		case "animal:storage":
			onHelpParameterNew.ActionType = ActionEnum.Collect;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		case "animal:feed":
			onHelpParameterNew.ActionType = ActionEnum.Craft;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		case "animal:buy":
			onHelpParameterNew.ActionType = ActionEnum.Null;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.ShopWindow;
			break;
		case "tree:buy":
			onHelpParameterNew.ActionType = ActionEnum.Null;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.ShopWindow;
			break;
		case "tree:water":
			onHelpParameterNew.ActionType = ActionEnum.Craft;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		case "tree:storage":
			onHelpParameterNew.ActionType = ActionEnum.Collect;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		case "floors:buy":
			onHelpParameterNew.ActionType = ActionEnum.Null;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.ShopWindow;
			break;
		case "floors:kick":
			onHelpParameterNew.ActionType = ActionEnum.Default;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		// "barter:exchange" opens Tradeshop.
		case "barter:exchange":
			onHelpParameterNew.ActionType = ActionEnum.Null;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Tradeshop;
			break;
		// "firework:boom" and "zoner:upgrade" use Default, while "port:upgrade" uses Upgrade.
		case "firework:boom":
			onHelpParameterNew.ActionType = ActionEnum.Default;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		case "zoner:upgrade":
			onHelpParameterNew.ActionType = ActionEnum.Default;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		// "world:zone" opens the Map window.
		case "world:zone":
			onHelpParameterNew.ActionType = ActionEnum.Null;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Map;
			break;
		case "port:upgrade":
			onHelpParameterNew.ActionType = ActionEnum.Upgrade;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		// Both golden keys use Collect with no window.
		case "golden:stock":
			onHelpParameterNew.ActionType = ActionEnum.Collect;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		case "golden:storage":
			onHelpParameterNew.ActionType = ActionEnum.Collect;
			onHelpParameterNew.WindowOpenType = WindowsHelperEnum.Null;
			break;
		// Discards the new object so that an unrecognised pair yields null.
		default:
			onHelpParameterNew = null;
			break;
		}
		return onHelpParameterNew;
	}
}
