/*
 * Shows the rewards granted for reaching a number of guest actions. OpenWindow takes the action
 * count from "madeAct" and a reward-sid-to-count map from "rewardSidCount". It builds one
 * GuestActionRewardItem per pair and puts the count in front of the title. On close,
 * GuestBonusManager is asked to open its information window later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GetGuestRewardWindow : Window {

  [SerializeField]
  private GameObject guestRewardItem;

  [SerializeField]
  private UILabel titleLabel;
  
  [SerializeField]
  private UILabel descriptionLabel;

  [SerializeField]
  private UILabel buttonLabel;
    
  private void Initialization(int actionsCount, Dictionary<int, int> rewardSidCount) {
    foreach (var item in rewardSidCount) {
      var rewardObject = NGUITools.AddChild(grid, guestRewardItem);
      objectsToClear.Add(rewardObject);

      var rewardCount = item.Value;
      var rewardSid = item.Key;
      rewardObject.GetComponent<GuestActionRewardItem>().Initialization(rewardSid, rewardCount);      
    }
    grid.GetComponent<UIGrid>().Reposition();
    
    SetLocales(actionsCount);
  }

  private void SetLocales(int actionsCount) {
    buttonLabel.text = Lang.localeDictionary["flash:1382952380242"];
    descriptionLabel.text = Lang.localeDictionary["flash:1423136283210"];
    titleLabel.text = actionsCount + " " + Lang.localeDictionary["flash:1423133969401"];
  }

  public override void OpenWindow(int id, Hashtable contentParams) {
    base.OpenWindow(id);
    // Both entries must be present, and "madeAct" must hold a boxed int or the cast throws.
    Initialization((int) contentParams["madeAct"], 
      contentParams["rewardSidCount"] as Dictionary<int, int>);

    iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));    
  }

  public override void CloseWindow(bool CascadeClose = false) {
    // Fixes the scale if the opening tween was cut short.
    if (transform.localScale.x < 1) {
      transform.localScale = new Vector3(1, 1, 1);
    }

    GuestBonusManager.instance.DelayedOpenInformationWindow();

    ClearObjects();
    base.CloseWindow(CascadeClose);
  }
}
