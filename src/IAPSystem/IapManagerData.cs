/*
 * Mutable state shared by IapManager: whether the native store is ready to buy, the item currently
 * being bought, and the store product list.
 */
using System.Collections.Generic;

namespace IAPSystem
{
    public class IapManagerData
    {
        private IapItem _curItem;
        public bool ReadyToBuy;
        public IapManagerState State;
        
        public List<IapProductStoreItem> PlayProductList;

        public IapItem CurIapItem
        {
            get { return _curItem; }
            set { _curItem = value; }
        }
    }
}
