/*
 * Page-by-page horizontal scrolling over an NGUI UIScrollView. items is a linked list of grid
 * children that UpdatePages builds, and curr_item plus Index track the current page.
 * InitializeScroll must run first: it binds the scroll view's press and centring callbacks.
 * Releasing a press turns the horizontal drag into a Next or Previous step, and then the scroll
 * view is centred on the current node. OnScrollAction reports each successful step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SharpScroll : MonoBehaviour
    {
        public UIGrid grid;
        protected UIScrollView scroll;
        protected float time;
        protected Vector3 tempPos;
        protected bool is_initialized;
        protected LinkedList<Transform> items;
        protected LinkedListNode<Transform> curr_item;
        /// <summary>
        /// Called with the direction only when a step actually changes the page.
        /// </summary>
        public Action<SharpScroll.ScrollDirection> OnScrollAction;

        public int Index { get; protected set; }

        public bool IsInitialized
        {
            get
            {
                return this.is_initialized;
            }
            private set
            {
                this.is_initialized = value;
            }
        }

        public LinkedListNode<Transform> ActiveNode
        {
            get
            {
                return this.curr_item;
            }
        }

        /// <summary>
        /// Throws if there is no UIScrollView on this GameObject. Also requires
        /// scroll.centerOnChild, whose onCenter callback keeps curr_item in sync with whichever
        /// child NGUI centres. That callback searches items, so UpdatePages must have filled the
        /// list before any centring happens.
        /// </summary>
        public virtual void InitializeScroll()
        {
            Index = 0;
            scroll = GetComponent<UIScrollView>();
            if (scroll == null)
                throw new Exception("SharpScroll: couldn't find \"UIScrollView\" component!");
            scroll.dragEffect = UIScrollView.DragEffect.None;
            scroll.centerOnChild.onCenter += (GameObject centeredObject) => this.curr_item = this.items.Find(scroll.centerOnChild.centeredObject.transform);
            scroll.onPress += this.onPressHandler;
            IsInitialized = true;
        }

        /// <summary>
        /// Requires items to be filled. Does not reset Index.
        /// </summary>
        public void SetToDefault()
        {
            this.curr_item = this.items.First;
            if (scroll.centerOnChild != null)
                this.scroll.centerOnChild.CenterOn(this.curr_item.Value);
        }

        /// <summary>
        /// Rebuilds the list in hierarchy order from every grid child and activates each one.
        /// </summary>
        public virtual void UpdatePages()
        {
            items = new LinkedList<Transform>();
            foreach (Transform transform in grid.transform)
            {
                items.AddLast(transform);
                transform.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Drags shorter than 40 pixels are ignored. A leftward drag means Next; for example,
        /// pressing at x=300 and releasing at x=250 gives -50, so the scroll moves to the next
        /// page.
        /// </summary>
        protected virtual void ScrollInput()
        {
            float deltaX = Input.mousePosition.x - this.tempPos.x;
            if (Mathf.Abs(deltaX) < 40.0f)
                return;
            SharpScroll.ScrollDirection direction = deltaX < 0.0f ? SharpScroll.ScrollDirection.Next : SharpScroll.ScrollDirection.Previous;
            this.TryScrollPage(direction);
        }

        public void ScrollManual(SharpScroll.ScrollDirection direction)
        {
            this.TryScrollPage(direction);
        }

        /// <summary>
        /// At either end of the list, the step is silently refused and neither Index nor the
        /// callback changes.
        /// </summary>
        protected virtual void TryScrollPage(SharpScroll.ScrollDirection direction)
        {
            if (direction.Equals(SharpScroll.ScrollDirection.Next) && this.curr_item.Next != null)
            {
                this.curr_item = this.curr_item.Next;
                ++this.Index;
                if (this.OnScrollAction == null)
                    return;
                this.OnScrollAction(direction);
            }
            else if (direction.Equals(SharpScroll.ScrollDirection.Previous) && this.curr_item.Previous != null)
            {
                this.curr_item = this.curr_item.Previous;
                --this.Index;
                if (this.OnScrollAction == null)
                    return;
                this.OnScrollAction(direction);
            }
        }

        /// <summary>
        /// A release within 0.5 s counts as a swipe and may change the page. A longer hold just
        /// recentres on the nearest child. A zero elapsed time returns without moving.
        /// </summary>
        protected virtual void onPressHandler(bool pressed)
        {
            if (pressed)
            {
                this.time = 0.0f;
                this.tempPos = Input.mousePosition;
                this.StartCoroutine("sampletime");
            }
            else
            {
                this.StopCoroutine("sampletime");
                if (this.time == 0.0f)
                    return;
                if (this.time < 0.5f)
                {
                    this.ScrollInput();
                    this.scroll.centerOnChild.CenterOn(this.curr_item.Value);
                }
                else
                    this.scroll.centerOnChild.Recenter();
            }
        }

        /// <summary>
        /// Accumulates frame time while the press is held and is stopped by name on release.
        /// </summary>
        private IEnumerator sampletime()
        {
            while (true)
            {
                this.time += Time.deltaTime;
                yield return null;
            }
        }

        public enum ScrollDirection
        {
            Previous,
            Next,
        }
    }
