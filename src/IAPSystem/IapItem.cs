/*
 * Holds the purchase in progress: its IapType, data path, action id and sub-id, and optional bonus
 * level data. IapExtensions.CreateIapItem fills the first four and IapManager adds Bonus.
 * OrderData reads the item for statistics and treats a null Bonus as no bonus.
 */
using IAPSystem.IapTypes;

namespace IAPSystem
{
    public class IapItem
    {
        private IapType _curType;

        private string iapTypeFieldName = "type";
        private string iapActionIdFieldName = "pos";
        private string iapActionSubIdFieldName = "subpos";
        private string _path;
        private string _actionId;
        private string _actionSubId;
        private BonusLvlData _bonus;

        public IapType CurType
        {
            get { return _curType; }
            set { _curType = value; }
        }

        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        public string ActionId
        {
            get { return _actionId; }
            set { _actionId = value; }
        }

        public string ActionSubId
        {
            get { return _actionSubId; }
            set { _actionSubId = value; }
        }

        public BonusLvlData Bonus
        {
            get { return _bonus; }
            set { _bonus = value; }
        }

        /// <summary>
        /// Newline-separated dump of all properties for logging.
        /// </summary>
        public override string ToString()
        {
            var str = string.Empty;
            str += "CurType: " + CurType;
            str += "\nPath: " + Path;
            str += "\nActionId: " + ActionId;
            str += "\nActionSubId: " + ActionSubId;
            str += "\nBonus: " + Bonus;

            return str;
        }
    }
}
