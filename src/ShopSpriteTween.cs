/*
 * Gives press feedback on a shop item: on press it shows an arrow, scales the art up and punches
 * it upward. On release it shows a tooltip unless a vertical drag of more than 25 pixels has
 * happened, and then scales the art back. A large vertical drag also ends the feedback early
 * through a delayed ResetFlag.
 */
using UnityEngine;

public class ShopSpriteTween : MonoBehaviour
    {
        public GameObject tweenObject;
        public GameObject ArrowSprite;
        public bool CanDrag;
        private Vector3 initScale;
        private Vector2 delta;
        private ShopItem shopItem;
        private Vector3 initPos;
        public bool draged;

        /// <summary>
        /// Stores the rest scale and position that every later tween resets to.
        /// </summary>
        private void Start()
        {
            this.shopItem = this.GetComponent<ShopItem>();
            this.initScale = this.tweenObject.transform.localScale;
            this.delta = Vector2.zero;
            this.CanDrag = false;
            this.initPos = this.tweenObject.transform.localPosition;
        }

        /// <summary>
        /// The tooltip appears when there was no drag, or when ResetFlag has not yet cleared
        /// CanDrag, and only if the item has data. When the tooltip is skipped, the draged flag is
        /// cleared. Either way, the press effect is undone.
        /// </summary>
        private void OnPress(bool isDown)
        {
            if (isDown)
            {
                NGUITools.SetActive(this.ArrowSprite, true);
                this.CanDrag = true;
                this.MakeTween();
            }
            else
            {
                if ((!this.draged || this.CanDrag) && this.shopItem.ItemData != null)
                    ToolTipManager.instance.ShowToolTipBySidAutoDescription(this.gameObject.transform.parent.parent.gameObject, this.gameObject, this.shopItem.ItemData.ItemSid.ToString(), new Vector2(20f, 75f), new Vector2(1f, 1f), 18);
                else
                    this.draged = false;
                this.ResetFlag();
            }
        }

        /// <summary>
        /// Drag deltas add up for the whole press. Once the vertical total passes 25 pixels,
        /// ResetFlag is scheduled for 0.1 s later, which clears CanDrag and suppresses the tooltip
        /// on release.
        /// </summary>
        private void OnDrag(Vector2 d)
        {
            this.draged = true;
            this.delta += d;
            if (Mathf.Abs(this.delta.y) <= 25.0f)
                return;
            this.Invoke("ResetFlag", 0.1f);
        }

        public void ResetFlag()
        {
            NGUITools.SetActive(this.ArrowSprite, false);
            this.delta = Vector2.zero;
            this.CanDrag = false;
            this.BackTween();
        }

        /// <summary>
        /// Restores the rest scale at once, without a tween, so a disabled item never keeps its
        /// enlarged look.
        /// </summary>
        private void OnDisable()
        {
            NGUITools.SetActive(this.ArrowSprite, false);
            this.CanDrag = false;
            this.tweenObject.transform.localScale = this.initScale;
        }

        /// <summary>
        /// Stops any running punch and snaps back to the rest pose first, so that repeated presses
        /// do not add to each other.
        /// </summary>
        private void MakeTween()
        {
            iTween.Stop(this.tweenObject, "PunchPosition");
            this.tweenObject.transform.localPosition = this.initPos;
            this.tweenObject.transform.localScale = this.initScale;
            iTween.ScaleTo(this.tweenObject, new Vector3(1.3f, 1.3f, 1f), 0.1f);
            iTween.PunchPosition(this.tweenObject, new Vector3(0.0f, 0.1f), 0.65f);
        }

        private void BackTween()
        {
            iTween.ScaleTo(this.tweenObject, this.initScale, 0.2f);
        }
    }
