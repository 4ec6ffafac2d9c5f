/*
 * Forwards the unit pool's all-units-loaded event as StockLoadFinish. Subscribing also hooks
 * UnitPool.OnAllUnitsLoad, and removing a subscriber leaves that hook in place.
 */
using System;

namespace IAPSystem
{
    public class IapWorldLoader
    {
        public static event Action StockLoadFinish
        {
            add
            {
                _stockLoadFinish += value;
                UnitPool.OnAllUnitsLoad -= UnitPoolOnOnAllUnitsLoad;
                UnitPool.OnAllUnitsLoad += UnitPoolOnOnAllUnitsLoad;
            }
            remove { _stockLoadFinish -= value; }
        }

        private static void UnitPoolOnOnAllUnitsLoad()
        {
            StockLoadFinishHandler();
        }

        #region Internal Events

        private static event Action _stockLoadFinish;

        private static void StockLoadFinishHandler()
        {
            // The null check covers the case where every subscriber has been removed.
            if (_stockLoadFinish != null) _stockLoadFinish();
        }

        #endregion
    }
}
