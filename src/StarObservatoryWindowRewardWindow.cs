/*
 * Shows the reward list, a points progress bar and a countdown to the event end. OpenWindow reads
 * the DTO and an optional AfterGame flag. Initialization then fills one reward item per slot and
 * subscribes Tick to the global timer until CloseWindow removes it.
 */
using System.Collections;
using UnityEngine;

public class StarObservatoryWindowRewardWindow : Window {
    [SerializeField] private UILabel title;
    [SerializeField] private UILabel label;
    [SerializeField] private UILabel timeLabel;
    [SerializeField] private UILabel timeDiscriptionLabel;
    [SerializeField] private StarObservatoryWindowRewardWindowRewardItem[] rewardItem;
    [SerializeField] private StarObservatoryWindowRewardWindowProgressBar progressBar;
    private SearchDTO searchDTO;
    private bool afterGame;
    private int finishEventTime;
    private int restTime;

    protected override void Initialization() {
        // Reward items are matched to searchDTO.Rewards by index, so the DTO needs at least as
        // many rewards as there are item slots.
        for (int i = 0; i < rewardItem.Length; i++) {
            rewardItem[i].Initialize(searchDTO.Rewards[i], searchDTO, i);
        }
        progressBar.Initialize(searchDTO, afterGame);
        finishEventTime = EventsManager.Instance.finish;
        restTime = finishEventTime - UnixTime.instance.GetNowTime();
        Tick();
        Timer.OnTick += Tick;
    }

    private void Tick() {
        // Once the remaining time reaches zero or less, it is clamped to 0 and no longer
        // recomputed.
        if (restTime > 0) {
            restTime = finishEventTime - UnixTime.instance.GetNowTime();
        } else {
            restTime = 0;
        }
        timeLabel.text = TimeConverter.timeToDays(restTime);
    }

    public override void OpenWindow(int id, Hashtable contentParams = null) {
        base.OpenWindow(id, contentParams);
        if (contentParams != null) {
            searchDTO = (SearchDTO) contentParams["SearchDTO"];
        }
        // AfterGame defaults to false, which shows the bar without the fill animation.
        if (contentParams != null && contentParams.ContainsKey("AfterGame")) {
            afterGame = (bool) contentParams["AfterGame"];
        } else {
            afterGame = false;
        }
        Initialization();
    }


    public override void CloseWindow(bool CascadeClose = false) {
        Timer.OnTick -= Tick;
        base.CloseWindow(CascadeClose);  
    }
}
