/*
 * Plays a click sound and tells the quest window to move by this button's direction.
 */
using UnityEngine;

public class QuestButton : MonoBehaviour
    {
        public bool isArrow;
        public int direction;
        public int id;

        public void OnClick()
        {
            SoundManager.Instance.PlaySingle("ArrowClick");
            WindowManager.instance.GetWindow<QuestWindow>().PrevNextQuest(this.direction);
        }
    }
