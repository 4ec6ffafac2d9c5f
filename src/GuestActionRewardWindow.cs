/*
 * Tracks the player's progress toward guest-action rewards and lists each reward tier. OpenWindow
 * needs "madeAct", "targAct", "lastCount" and a SortedList "dict" of tier sids. Initialization
 * subscribes SetProgressBar to Stock.OnGuestAction and, when a timer is due, Tick to Timer.OnTick.
 * CloseWindow removes both handlers, so every open must end in a close. Depending on
 * GuestBonusManager, either the timer block or the progress block is visible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuestActionRewardWindow : Window {

  [SerializeField]
  private UILabel titleLabel;
  
  [SerializeField]
  private UILabel descriptionLabel;

  [SerializeField]
  private UILabel takeButtonLabel;

  [SerializeField]
  private UILabel progressBarStatusLabel;

  [SerializeField]
  private UILabel timerDescriptionLabel;

  [SerializeField]
  private UILabel timerLabel;

  [SerializeField]
  private UISprite progressBar;

  [SerializeField]
  private GameObject guestRewardItem;

  [SerializeField]
  private GameObject progressBarBlock;

  [SerializeField]
  private GameObject timerBlock;

  /// <summary>
  /// Action count at the last reached tier, which is the zero point of the progress bar.
  /// </summary>
  private int _lastTargetCount;
  private int _timeToUpdate;

  private int targetActionsCount;

  private void Initialization(int madeActions, int targetActions, int lastTargetCount, SortedList<int, int> orderAndSid) {
    targetActionsCount = targetActions;
    Stock.OnGuestAction += SetProgressBar;

    var needShowTimer = GuestBonusManager.instance.NeedShowTimer();
    // The timer only ticks when time remains; a zero or negative time leaves the label unset.
    if (needShowTimer) {
      _timeToUpdate = GuestBonusManager.instance.TimeLeftToUpdate;

      if (_timeToUpdate > 0) {
        timerLabel.text = TimeConverter.timeToDaysWithHours(_timeToUpdate);
        Timer.OnTick += Tick;
      }
    }

    NGUITools.SetActive(progressBarBlock, !needShowTimer);
    NGUITools.SetActive(timerBlock, needShowTimer);

    _lastTargetCount = lastTargetCount;
    var storage = GameData.instance.jsonData["storage"];
    // Rows follow the SortedList's ascending key order.
    foreach (var orderAndSidPair in orderAndSid) {
      var item = storage[orderAndSidPair.Value.ToString()];

      var rewardObject = NGUITools.AddChild(grid, guestRewardItem);
      objectsToClear.Add(rewardObject);

      var actionsCount = int.Parse(item["count"].ToString());

      var rewardSid = 0;
      var rewardCount = 0;
      // Only the first reward under "outs" is shown for each tier.
      foreach (var rewardSidKey in item["outs"].Keys) {
        rewardSid = int.Parse(rewardSidKey);
        rewardCount = int.Parse(item["outs"][rewardSidKey].ToString());
        break;
      }

      // A tier is marked reached once made actions meet its count.
      var status = madeActions >= actionsCount;
      var comp = rewardObject.GetComponent<GuestActionRewardItem>();
      comp.Initialization(rewardSid, rewardCount, actionsCount, status);
    }
    grid.GetComponent<UIGrid>().Reposition();

    SetLocalization();
    SetProgressBar();
  }

  public override void OpenWindow(int id, Hashtable contentParams) {
    base.OpenWindow(id);
    SortedList<int, int> _sortedDict = contentParams["dict"] as SortedList<int, int>;
    Initialization((int) contentParams["madeAct"], (int) contentParams["targAct"],(int) contentParams["lastCount"], _sortedDict);
    iTween.ScaleFrom(gameObject , iTween.Hash("scale", Vector3.zero, "time", 0.5f));
  }

  public override void CloseWindow(bool CascadeClose = false) {
    Timer.OnTick -= Tick;
    Stock.OnGuestAction -= SetProgressBar;

    if (transform.localScale.x < 1) {
      transform.localScale = new Vector3(1, 1, 1);
    }

    GuestBonusManager.instance.RewardDrop();
    ClearObjects();
    base.CloseWindow(CascadeClose);
  }

  private void SetProgressBar() {
    var madeActions = GuestBonusManager.instance.madeActions;
    var nearestCount = GuestBonusManager.instance.GetNearestCount();

    // When the final target is reached, the window closes, but only if no timer is showing; the
    // bar is not updated either way.
    if (madeActions == targetActionsCount) {
      if (!timerBlock.activeSelf) {
        CloseWindow();
      }
      return;
    }

    // With last tier 10, nearest 20 and 15 made, the fill is 0.5 and the label reads "15/20".
    var percent = ((float) (madeActions - _lastTargetCount) / ((float) (nearestCount - _lastTargetCount)));
    progressBar.fillAmount = percent;
    progressBarStatusLabel.text = Mathf.Min(madeActions, nearestCount) + "/" + nearestCount;
  }

  private void Tick() {
    // Counts down once per tick and shows -1 before the next tick closes the window.
    if (_timeToUpdate >= 0) {
      _timeToUpdate--;
      timerLabel.text = TimeConverter.timeToDaysWithHours(_timeToUpdate);
    }
    else {
      CloseWindow();
    }
  }

  private void SetLocalization() {
    titleLabel.text = Lang.localeDictionary["flash:1424171922968"];
    descriptionLabel.text = Lang.localeDictionary["flash:1423055726862"];
    takeButtonLabel.text = Lang.localeDictionary["flash:1382952380242"];
    timerDescriptionLabel.text = Lang.localeDictionary["flash:1492097179941"];
  }
}
