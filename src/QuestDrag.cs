/*
 * Times presses and measures horizontal drag for the quest scroll, ignoring every press while the
 * quests presenter reports fewer than two scroll items.
 */
using System.Collections;
using UnityEngine;

public class QuestDrag : MonoBehaviour
    {
        private float time;
        private Vector3 tempPos;

        /// <summary>
        /// A quick swipe is a release within 0.5 s with a horizontal move larger than 5% of the
        /// screen width; for example, more than 54 pixels on a 1080-wide screen. A zero elapsed
        /// time returns early.
        /// </summary>
        public void OnPress(bool pressed)
        {
            if (TopPanelBridge.UIPanel.GetQuestsPresenter().IsQuestScrollItemsLessTwo())
                return;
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
                float deltaX = Input.mousePosition.x - this.tempPos.x;
                if (this.time < 0.5f && Mathf.Abs(deltaX) > Screen.width * 0.05f)
                {
                }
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
    }
