/*
 * A page scroll variant built from only the active children of the grid. It leaves their active
 * state alone and treats every release as a swipe, without timing the press.
 */
using System.Collections.Generic;
using UnityEngine;

public class SharpPoolScroll : SharpScroll
    {
        public override void UpdatePages()
        {
            this.items = new LinkedList<Transform>();
            foreach (Transform transform in this.grid.transform)
            {
                if (transform.gameObject.activeInHierarchy)
                    this.items.AddLast(transform);
            }
        }

        /// <summary>
        /// On release, ScrollInput is applied regardless of how long the press lasted, and the view
        /// is then centred on the current node.
        /// </summary>
        protected override void onPressHandler(bool pressed)
        {
            if (pressed)
            {
                this.tempPos = Input.mousePosition;
            }
            else
            {
                this.ScrollInput();
                this.scroll.centerOnChild.CenterOn(this.curr_item.Value);
            }
        }
    }
