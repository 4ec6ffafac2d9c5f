/*
 * Queues the story-item reveal window. CheckForStoryBonus does so only when the added item's
 * storage entry has an mtype equal to QuestType.Story, and HighlightItem does so with no check.
 * Both pass the SID as a string under highlightItemSid, the key that SceneBonusWindow.OpenWindow
 * reads.
 */
using System.Collections;
using System.Linq;

public class SceneBonusLoader
{
    public static void CheckForStoryBonus(StockAddEventArgs item)
    {
        var isKeySidsExists = GameData.instance.jsonData["storage"].Keys.Contains(item.SID.ToString());
        if (!isKeySidsExists)
            return;

        // This lookup only runs after the SID key was found, so the entry exists.
        var jsonItem = GameData.instance.jsonData["storage"][item.SID.ToString()];
        var isKeyMtypeExists = jsonItem.Keys.Contains("mtype");
        if (!isKeyMtypeExists)
            return;

        var mtype = jsonItem["mtype"].ToString();
        if (mtype != QuestType.Story)
            return;

        var additionalParameters = new Hashtable
        {
            {"highlightItemSid", item.SID.ToString()}
        };

        WindowManager.instance.AddWindowToQueue<SceneBonusWindow>(WindowPriority.Normal, additionalParameters);
    }

    public static void HighlightItem(int sid)
    {
        var additionalParameters = new Hashtable
        {
            {"highlightItemSid", sid.ToString()}
        };
        WindowManager.instance.AddWindowToQueue<SceneBonusWindow>(WindowPriority.Normal, additionalParameters);
    }
}
