/*
 * Shows the sprite, title and remaining time for the picked unit, or for the fixed worker sid when
 * it is a temporary worker. The countdown lives in leftTime. It drops by one on each Timer tick
 * and is recomputed from finishTime whenever the server time syncs. Both subscriptions are made on
 * open and removed in CloseWindow, and the window closes itself once the count reaches zero.
 */
using System.Collections;
using UnityEngine;

public class WigwamInfoWindow : Window {
    [SerializeField] private UILabel windowTitle;
    [SerializeField] private UILabel timerTitleLabel;
    [SerializeField] private UILabel leftTimerLabel;
    [SerializeField] private UI2DSprite objectSprite;
    
    private int leftTime;
    private int finishTime;

    private const string WorkerSid = "713";

    private void Initialization(int finishTime,bool isTempedWorker) {
        this.finishTime = finishTime;
        GameObject unit = RaycastThrow.Instance.pickedUnit;
        var sid = isTempedWorker ? WorkerSid : unit.GetComponent<Unit>().sid;
        objectSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
        windowTitle.text = GameData.instance.jsonData["storage"][sid]["title"].ToString();
        timerTitleLabel.text = Lang.localeDictionary["flash:1427874686387"];
        // finishTime is a Unix time, so the remaining seconds are its difference from the current
        // time.
        leftTime = finishTime - UnixTime.instance.GetNowTime();
        leftTimerLabel.text = TimeConverter.timeToString(leftTime);
        Timer.OnTick += Tick;
    }

    public override void RefreshTime() {
        leftTime = finishTime - UnixTime.instance.GetNowTime();
        // After a resync past finishTime the count is held at 1, so two further ticks bring it to
        // zero and close the window, not the resync itself.
        if (leftTime <= 0) leftTime = 1;
        leftTimerLabel.text = TimeConverter.timeToString(leftTime);
    }

    private void Tick() {
        if (leftTime > 0) {
            leftTime--;
            leftTimerLabel.text = TimeConverter.timeToString(leftTime);
        }else {
            Timer.OnTick -= Tick;
            CloseWindow();
        }
    }

    public override void OpenWindow(int id, Hashtable contentParams) {
        base.OpenWindow(id);
        // isWorker is optional and defaults to false when absent.
        bool isWorker = contentParams.Contains("isWorker") && (bool) contentParams["isWorker"];
        Initialization((int) contentParams["finishTime"],isWorker);
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
        UnixTime.OnServerTimeSync += RefreshTime;
    }

    public override void CloseWindow(bool CascadeClose = false) {
        base.CloseWindow(CascadeClose);
        if (transform.localScale.x < 1.0f) {
            transform.localScale = Vector3.one;
        }
        Timer.OnTick -= Tick;
        UnixTime.OnServerTimeSync -= RefreshTime;
    }
}
