/*
 * Hides this glow when the linked StockItem opens its sell window, and unsubscribes on destroy.
 */
using System;
using UnityEngine;

public class StockItemGlowCont : GlowController
    {
        public StockItem stockItem;

        private void Start()
        {
            stockItem.OpenSellWndEvent += this.handleOpenSellWndEvent;
        }

        private void handleOpenSellWndEvent(object sender, EventArgs e)
        {
            this.IsVisible = false;
        }

        private void OnDestroy()
        {
            stockItem.OpenSellWndEvent -= this.handleOpenSellWndEvent;
        }
    }
