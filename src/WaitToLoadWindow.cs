/*
 * A waiting screen whose cancel button appears only after the window has stayed open for _waitTime
 * seconds. Closing cancels the pending reveal and hides the button, so the next open starts
 * without it.
 */
using System.Collections;
using UnityEngine;

public class WaitToLoadWindow : Window {
    private static WaitToLoadWindow _instance;

    [SerializeField] private UILabel title;
    [SerializeField] private UILabel cancelLabel;
    [SerializeField] private GameObject cancelButton;

    private readonly float _waitTime = 10f;  //Время до появления кнопки"Отмена". В секундах.

    /// <summary>
    /// Returns _instance when it is set; otherwise it searches the scene with FindObjectOfType on
    /// every access.
    /// </summary>
    public static WaitToLoadWindow instance {
        get {
            if (_instance) return _instance;
            return FindObjectOfType<WaitToLoadWindow>();
        }
    }

    private void Start() {
        title.text = Lang.localeDictionary["flash:1482426331044"];
        cancelLabel.text = Lang.localeDictionary["flash:1396963190624"];
    }

    private void EnableCancelButton() {
        NGUITools.SetActive(cancelButton, true);
    }

    public void OnStopClick() {
        SoundManager.Instance.PlaySingle("Click");
        CloseWindow();
    }

    public override void OpenWindow(int id, Hashtable contentParams = null) {
        base.OpenWindow(id);
        Invoke("EnableCancelButton", _waitTime);
    }

    public override void CloseWindow(bool CascadeClose = false) {
        base.CloseWindow(CascadeClose);
        CancelInvoke("EnableCancelButton");
        // The check skips hiding when the button reference is missing or destroyed.
        if (cancelButton) NGUITools.SetActive(cancelButton, false);
    }
}
