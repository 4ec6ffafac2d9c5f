/*
 * Maps each UserSaveType to the strings used to store it: a local save name, a server name, a
 * server path, and whether it is synchronised with the server. The local and server names differ
 * in letter case for most values, because only the local mapping lists lowerCamel names while the
 * server mapping falls back to the enum's own name. The three types that are not synced are also
 * the ones given fixed server paths outside the user folder.
 */
using UnityEngine;


namespace UserSaveExtensions
{
    /// <summary>
    /// Класс расширения для преобразования типов сохранения, и путей связанных с этими сохранениями
    /// </summary>
    public static class UserSaveTypeExtension
    {
        /// <summary>
        /// Получить имя сохранения для UserSaveType. Иначе срабоает ToString() без перобразования в нижний регистр 
        /// </summary>
        /// <param name="saveType">Тип сохранения</param>
        /// <returns></returns>
        public static string GetSaveName(this UserSaveType saveType)
        {
            string name;

            // Most cases lower the first letter of the enum name; ShowFbWind becomes "showFBWind"
            // and CurrentOrderData keeps its capital letter.
            switch (saveType)
            {
                case UserSaveType.Shop:
                    name = "shop";
                    break;
                case UserSaveType.Stock:
                    name = "stock";
                    break;
                case UserSaveType.Achivements:
                    name = "achivements";
                    break;
                case UserSaveType.Actions:
                    name = "actions";
                    break;
                case UserSaveType.Sales:
                    name = "sales";
                    break;
                case UserSaveType.Bigsale:
                    name = "bigsale";
                    break;
                case UserSaveType.Bulks:
                    name = "bulks";
                    break;
                case UserSaveType.Energy:
                    name = "energy";
                    break;
                case UserSaveType.IsTutorial:
                    name = "isTutorial";
                    break;
                case UserSaveType.CalendarGifts:
                    name = "calendarGifts";
                    break;
                case UserSaveType.CollectedReward:
                    name = "collectedReward";
                    break;
                case UserSaveType.OpenedChapter:
                    name = "openedChapter";
                    break;
                case UserSaveType.ShowRateWind:
                    name = "showRateWind";
                    break;
                case UserSaveType.ShowFbWind:
                    name = "showFBWind";
                    break;
                case UserSaveType.NewUpdateQuests:
                    name = "newUpdateQuests";
                    break;
                case UserSaveType.ShipHold:
                    name = "shipHold";
                    break;
                case UserSaveType.HoldLevel:
                    name = "holdLevel";
                    break;
                case UserSaveType.OpenZones:
                    name = "openZones";
                    break;
                case UserSaveType.Levels:
                    name = "levels";
                    break;
                case UserSaveType.Quests:
                    name = "quests";
                    break;
                case UserSaveType.MBox:
                    name = "mBox";
                    break;
                case UserSaveType.CurrentOrderData:
                    name = "CurrentOrderData";
                    break;
                default:
                    // Values not listed keep the enum name exactly, capitals included.
                    name = saveType.ToString();
                    break;
            }

            return name;
        }

        public static string GetServerSaveName(this UserSaveType saveType)
        {
            string name;

            // Only these three are renamed; for example Shop gives "Shop" here but "shop" in
            // GetSaveName.
            switch (saveType)
            {
                // The server name is singular, while the local name is "levels".
                case UserSaveType.Levels:
                    name = "level";
                    break;
                case UserSaveType.OpenZones:
                    name = "worlds";
                    break;
                case UserSaveType.ShipHold:
                    name = "shipHold";
                    break;
                default:
                    name = saveType.ToString();
                    break;
            }

            return name;
        }

        public static bool NeedSyncWithServer(this UserSaveType saveType)
        {
            // Every type syncs by default; only Stock, Quests and Achivements are excluded.
            var need = true;

            switch (saveType)
            {
                case UserSaveType.Stock:
                    need = false;
                    break;
                case UserSaveType.Quests:
                    need = false;
                    break;
                case UserSaveType.Achivements:
                    need = false;
                    break;
            }

            return need;
        }

        /// <summary>
        /// Получить путь для сервера для указанного сохранения
        /// </summary>
        /// <param name="saveType">Тип сохранения</param>
        /// <returns></returns>
        public static string GetServerPath(this UserSaveType saveType)
        {
            // The default path puts the server name under the user folder, e.g. Levels gives
            // "data/json/user/level" and OpenZones gives "data/json/user/worlds".
            var path = "data/json/user/" + saveType.GetServerSaveName() + "";

            // Stock, Quests and Achivements replace that default with fixed paths outside the user
            // folder, so their server name does not affect the result.
            switch (saveType)
            {
                case UserSaveType.Stock:
                    path = "data/json/stock";
                    break;
                case UserSaveType.Quests:
                    path = "data/json/quests";
                    break;
                case UserSaveType.Achivements:
                    path = "data/json/ach";
                    break;
            }

            return path;
        }
    }

}
