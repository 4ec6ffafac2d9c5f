/*
 * Forced-update prompt whose buttons call delegates that the caller passes in through Init.
 * Closing does not hide the window here; it only invokes the close delegate, so the caller decides
 * what closing does.
 */
using UnityEngine;

public class NeedUpdateVersionWindow : Window
{
    public delegate void Callback();

    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel buttonLabel;
    [SerializeField] private UILabel messege;

    [SerializeField] private GameObject closeButton;

    /// <summary>
    /// The empty defaults give OkClick and CloseWindow a delegate to call before Init runs.
    /// </summary>
    private Callback OnConfirmClick = () => { };
    private Callback OnCloseClick = () => { };


    private void Start()
    {
    }


    private void GetLocales() {
        titleLabel.text = Lang.localeDictionary["flash:1478015738627"];
        buttonLabel.text = Lang.localeDictionary["flash:1382952379731"];

        messege.text = Lang.localeDictionary["flash:1496830209759"];
    }


    public void Init(Callback okButtonDelegate, Callback closeButtonDelegate, bool canClose)
    {
        OnConfirmClick = okButtonDelegate;
        OnCloseClick = closeButtonDelegate;
        // canClose decides whether the close button is shown at all.
        NGUITools.SetActive(closeButton, canClose);
    }


    public void OkClick()
    {
        OnConfirmClick();
    }


    public override void CloseWindow(bool CascadeClose = false)
    {
        OnCloseClick();
    }
}
