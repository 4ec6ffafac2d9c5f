/*
 * Hides this glow as soon as the linked ShipItem raises its drag-to-ship event, and unsubscribes
 * on destroy.
 */
using System;
using UnityEngine;

public class ShipItemGlowController : GlowController
    {
        public ShipItem shipItem;

        private void Start()
        {
            shipItem.dragedToShipEvent += this.handleDragedToShipEvent;
        }

        private void handleDragedToShipEvent(object sender, EventArgs e)
        {
            this.IsVisible = false;
        }

        private void OnDestroy()
        {
            shipItem.dragedToShipEvent -= this.handleDragedToShipEvent;
        }
    }
