/*
 * Rotates a ring of settings windows. Each window has a position tween, and each index also has a
 * button, an icon tween and a group of panels. The selected index is the button that is disabled.
 * SwitchWindow rotates windowsPositions by one step, tweens every window to its new slot, and
 * moves the disabled marker to the neighbouring button. SwitchUIPanels raises the panel group of
 * the clicked index above the others. Selection comes from a button click, which can jump several
 * steps, or from clicking a side window, which moves one step.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SettingsScrollController : MonoBehaviour
    {
        [SerializeField]
        private List<TweenPosition> windowsTweens;
        [SerializeField]
        private List<TweenScale> iconsTweens;
        [SerializeField]
        private List<Vector2> windowsPositions;
        [SerializeField]
        private List<UIButton> buttons;
        [SerializeField]
        private List<UIPanelsList> listsUIPanel;
        private const int depthDifference = 10;
        /// <summary>
        /// The index the rotation is heading to. SwitchUIPanels reads it to decide which panel
        /// group goes on top.
        /// </summary>
        private int clickedButtonIndex;

        /// <summary>
        /// Starts with the first index selected: its button is disabled and its icon tween plays.
        /// </summary>
        private void Start()
        {
            this.buttons.First<UIButton>().isEnabled = false;
            this.iconsTweens.First<TweenScale>().PlayForward();
        }

        /// <summary>
        /// Resets every window tween to start at the origin, so the windows slide out from the
        /// centre to their current targets.
        /// </summary>
        public void PlayStartTween()
        {
            foreach (TweenPosition tweenPosition in windowsTweens)
            {
                tweenPosition.from = Vector3.zero;
                tweenPosition.ResetToBeginning();
                tweenPosition.PlayForward();
            }
        }

        /// <summary>
        /// The loop finds the currently selected index (the last disabled button) and the index of
        /// the clicked button.
        /// </summary>
        public void OnSelectWindow(UIButton clickedButton)
        {
            int selectedIndex = 0;
            this.clickedButtonIndex = 0;
            for (int index1 = 0; index1 < this.buttons.Count; ++index1)
            {
                if (!this.buttons[index1].isEnabled)
                    selectedIndex = index1;
                if (this.buttons[index1] == clickedButton)
                    this.clickedButtonIndex = index1;
            }

            // The number of single steps is the distance between the two indices, without
            // wrapping. For example, going from selected 1 to clicked 3 takes two right steps, and
            // going from 3 to 0 takes three left steps.
            int leftSteps = Mathf.Abs(selectedIndex - this.clickedButtonIndex);
            int rightSteps = Mathf.Abs(this.clickedButtonIndex - selectedIndex);
            int toRight = this.clickedButtonIndex < selectedIndex ? 0 : 1;
            // The depths are reordered before the windows start moving, so the target group is
            // already on top during the animation.
            this.SwitchUIPanels();
            if (toRight != 0)
            {
                for (int index1 = 0; index1 < rightSteps; ++index1)
                    this.SwitchWindow(true);
            }
            else
            {
                for (int index1 = 0; index1 < leftSteps; ++index1)
                    this.SwitchWindow(false);
            }
        }

        /// <summary>
        /// The clicked group gets depths 30, 31, ... The group two indices before it, wrapping,
        /// gets -30, ... Every other group gets -20, ... For example, with 5 buttons, clicking 0
        /// puts group 3 at -30, and clicking 1 puts group 4 there.
        /// </summary>
        public void SwitchUIPanels()
        {
            // The wrap handles only offsets of -1 and -2, which is all that subtracting 2 from a
            // non-negative index can produce.
            int num1 = this.clickedButtonIndex - 2;
            int num2 = num1 == -1 ? (this.buttons.Count - 1) : (num1 == -2 ? (this.buttons.Count - 2) : num1);
            foreach (UIPanelsList uiPanelsList in this.listsUIPanel)
            {
                if (this.listsUIPanel[this.clickedButtonIndex] == uiPanelsList)
                {
                    // The offset is a byte, so a group with more than 255 panels would wrap its
                    // depth offset back to 0.
                    byte depthOffset = 0;
                    foreach (UIPanel uiPanel in uiPanelsList.UIPanels)
                        uiPanel.depth = 30 + depthOffset++;
                }
                else if (this.listsUIPanel[num2] == uiPanelsList)
                {
                    byte depthOffset = 0;
                    foreach (UIPanel uiPanel in uiPanelsList.UIPanels)
                        uiPanel.depth = -30 + depthOffset++;
                }
                else
                {
                    byte depthOffset = 0;
                    foreach (UIPanel uiPanel in uiPanelsList.UIPanels)
                        uiPanel.depth = -20 + depthOffset++;
                }
            }
        }

        /// <summary>
        /// A window left of the centre (x &lt; 0) moves the index back by one, wrapping to the last
        /// index. Otherwise it moves forward by one, wrapping to 0. The rotation then steps once in
        /// the matching direction.
        /// </summary>
        public void OnWindowClick(GameObject window)
        {
            float x = window.transform.localPosition.x;
            this.clickedButtonIndex = x < 0.0f ? (this.clickedButtonIndex == 0 ? (this.buttons.Count - 1) : (this.clickedButtonIndex - 1)) : (this.clickedButtonIndex == this.buttons.Count - 1 ? (this.clickedButtonIndex = 0) : (this.clickedButtonIndex + 1));
            this.SwitchUIPanels();
            this.SwitchWindow(x > 0.0f);
        }

        /// <summary>
        /// Rotating right moves the first slot to the end, so each window i moves to the slot that
        /// was at i+1. For example, [A,B,C] becomes [B,C,A]. Rotating left does the reverse.
        /// </summary>
        private void SwitchWindow(bool toRight)
        {
            if (toRight)
            {
                Vector2 position = this.windowsPositions.First<Vector2>();
                this.windowsPositions.RemoveAt(0);
                this.windowsPositions.Add(position);
            }
            else
            {
                Vector2 position = this.windowsPositions.Last<Vector2>();
                this.windowsPositions.RemoveAt(this.windowsPositions.Count - 1);
                this.windowsPositions.Insert(0, position);
            }

            // Each tween starts from its previous target, so repeated steps chain smoothly.
            for (int index = 0; index < this.windowsTweens.Count; ++index)
            {
                this.windowsTweens[index].from = this.windowsTweens[index].to;
                this.windowsTweens[index].to = this.windowsPositions[index];
                this.windowsTweens[index].ResetToBeginning();
                this.windowsTweens[index].PlayForward();
            }

            // The disabled marker moves one index in the rotation's direction, wrapping at both
            // ends. The new button's icon tween plays, and the old icon tween is stopped and
            // rewound.
            for (int index = 0; index < this.buttons.Count; ++index)
            {
                if (!this.buttons[index].isEnabled)
                {
                    int nextIndex = !toRight ? (index <= 0 ? (this.buttons.Count - 1) : (index - 1)) : (index >= this.buttons.Count - 1 ? 0 : (index + 1));
                    this.buttons[nextIndex].isEnabled = false;
                    this.iconsTweens[nextIndex].PlayForward();
                    this.buttons[index].isEnabled = true;
                    this.iconsTweens[index].enabled = false;
                    this.iconsTweens[index].ResetToBeginning();
                    break;
                }
            }
        }
    }
