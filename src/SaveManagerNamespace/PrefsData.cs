/*
 * GetSyncList hands back a new copy on each call. A caller that adds or removes entries leaves
 * SyncList itself untouched, and the entry order is kept.
 */
using System.Collections.Generic;

namespace SaveManagerNamespace
{
    /// <summary>
    /// The prefs that travel with the user save to the server and back.
    /// </summary>
    public static class PrefsData
    {
        /// <summary>
        /// Exactly these ten prefs are listed; any other PrefsTypes value is not part of this list.
        /// </summary>
        private static readonly List<PrefsTypes> SyncList = new List<PrefsTypes>
        {
            PrefsTypes.vip,
            PrefsTypes.NeedConnectFb,
            PrefsTypes.GetAchivementsCount,
            PrefsTypes.DailyQuests,
            PrefsTypes.DailyQuestStage,
            PrefsTypes.DailyTimeCheckpoint,
            PrefsTypes.DayNumber,
            PrefsTypes.TimeCheckpoint,
            PrefsTypes.TimeWhenBonusLevelTake,
            PrefsTypes.ClickRateButton,
        };

        public static List<PrefsTypes> GetSyncList()
        {
            return new List<PrefsTypes>(SyncList);
        }
    }
}
