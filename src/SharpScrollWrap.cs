/*
 * A wrapping scroll over a UIWrapContent. Index keeps counting between MinIndex and MaxIndex while
 * curr_item cycles through the list, so Index can be larger than the number of pages.
 */
using UnityEngine;

public class SharpScrollWrap : SharpScroll
    {
        public UIWrapContent wrapContent;
        public float MaxIndex;
        public float MinIndex;

        public override void InitializeScroll()
        {
            base.InitializeScroll();
        }

        /// <summary>
        /// There is no distance threshold here: any leftward movement steps forward and any
        /// rightward movement steps back. Leaving either end of the list wraps to the other end.
        /// For example, with 3 items and a MaxIndex of 5, Index can climb to 5 while the node
        /// visits item 0 twice. The step does not raise OnScrollAction.
        /// </summary>
        protected override void ScrollInput()
        {
            float deltaX = Input.mousePosition.x - this.tempPos.x;
            if (deltaX < 0.0f)
            {
                if (Index != this.MaxIndex)
                {
                    if (this.curr_item.Next != null)
                    {
                        this.curr_item = this.curr_item.Next;
                        ++this.Index;
                    }
                    else
                    {
                        this.curr_item = this.items.First;
                        ++this.Index;
                    }
                }
            }
            else if (deltaX > 0.0f && Index != this.MinIndex)
            {
                if (this.curr_item.Previous != null)
                {
                    this.curr_item = this.curr_item.Previous;
                    --this.Index;
                }
                else
                {
                    this.curr_item = this.items.Last;
                    --this.Index;
                }
            }
            Debug.Log("Scroll Index = " + this.Index);
        }
    }
