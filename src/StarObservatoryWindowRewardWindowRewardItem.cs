/*
 * Shows one reward slot with a title, an icon and a claim button, and grants the reward on claim.
 * Claim state lives in the events manager's reward save, indexed by the slot's position. The
 * button appears only when the points reach the threshold and the slot is unclaimed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class StarObservatoryWindowRewardWindowRewardItem : MonoBehaviour {

    [SerializeField] private UILabel title;
    [SerializeField] private UI2DSprite icon;
    [SerializeField] private UILabel getButtonLabel;
    [SerializeField] private UILabel materialsAmountYouGetLabel;
    [SerializeField] private GameObject getRewardButton;

    private SearchDTO searchDTO;
    private Reward reward;
    private int index;

    public void Initialize(Reward reward, SearchDTO searchDTO, int index) {
        this.reward = reward;
        this.index = index;
        this.searchDTO = searchDTO;
        InitializeView();
    }

    private void OnPress(bool isDown) {
        if (isDown) {
            // Slots after the third pass true instead of false as the fifth tooltip argument.
            if (index > 2) {
                ToolTipManager.instance.ShowToolTipBySid(gameObject, reward.RewardDictionary.First().Key, Vector2.one, Vector2.one, true, false, -1);
            } else {
                ToolTipManager.instance.ShowToolTipBySid(gameObject, reward.RewardDictionary.First().Key, Vector2.one, Vector2.one, false, false, -1);
            }
        }
    }

   private void InitializeView() {
       title.text = GameData.instance.jsonData["storage"][reward.RewardDictionary.First().Key]["title"].ToString();
       icon.sprite2D = SpriteManager.instance.GetSprite(reward.RewardDictionary.First().Key);
       getButtonLabel.text = Lang.localeDictionary["flash:1521537479420"];
       // Only the slot at index 1 shows its amount, for example x5; the other slots get a single
       // space.
       if (index == 1) {
           materialsAmountYouGetLabel.text = "x" + reward.RewardDictionary.First().Value;
       } else {
           materialsAmountYouGetLabel.text = " ";
       }
       if (searchDTO.AllPoints >= reward.points && EventsManager.Instance.starMGrewardSave.isOpened[index] == 0) {
           getRewardButton.SetActive(true);
       } else {
           getRewardButton.SetActive(false);
       }

    }

   public void OnGetButton() {
       // The slot is marked claimed and its button hidden before the stock is credited.
       EventsManager.Instance.starMGrewardSave.isOpened[index] = 1;
       getRewardButton.SetActive(false);
       int rewardId = Convert.ToInt32(reward.RewardDictionary.First().Key);
       int rewardAmount = reward.RewardDictionary.First().Value;
       Stock.instance.Add(rewardId, rewardAmount);
       // The quest action is reported only for reward id 3429 granted with an amount of exactly 1.
       switch (rewardId) {
           case 3429:
               if (rewardAmount == 1) {
                   QuestManager.instance.CheckAction("search", "stock", "3429", 1);
               }
               break;
       }
       UITreasure uiRewardTreasure = UITreasure.CreateSpawner(gameObject.transform.position);
       uiRewardTreasure.GenerateTreasure<UIDropItem>(rewardId, rewardAmount);
   }

    /// <summary>
    /// Holds five claim flags, one per reward index, all starting at 0; OnGetButton sets a flag to
    /// 1.
    /// </summary>
    public class RewardSave {
        public List<int> isOpened;
        public RewardSave() {
            isOpened = new List<int>(5){0, 0, 0, 0, 0};
        }
    }
}
