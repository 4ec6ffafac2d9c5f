/*
 * Represents a puzzle slot that expects one material sid and draws itself from its
 * ConundrumItemState: a question mark, an outline, or the placed material. ConundrumDDItem
 * previews a dragged tile on it through SetSilhouette and RemoveSilhouette, then drops the tile
 * with TryToPlace. TryToPlace flashes a color and reports the result to ConundrumWindow.
 */
using UnityEngine;

public class ConundrumItem : MonoBehaviour
{
    [SerializeField]
    private UI2DSprite item;
    [SerializeField]
    private UI2DSprite Silhouette;
    [SerializeField]
    private UI2DSprite Silhouette2;
    [SerializeField]
    private TweenColor tweenColor;
    [SerializeField]
    private Color defeatColor = Color.red;
    [SerializeField]
    private Sprite QuestionMark;
    [SerializeField]
    private Color successColor = Color.green;

    private string sid;
    private ConundrumItemState state;

    /// <summary>
    /// Applied after the MakePixelPerfect calls, so the two outlines end up 5% larger than the item
    /// sprite.
    /// </summary>
    private Vector3 SILHOUTTE_SIZE = new Vector3(1.05f, 1.05f, 1.05f);

    public string Sid
    {
        get
        {
            return this.sid;
        }

        set
        {
            this.sid = value;
        }
    }

    public ConundrumItemState State
    {
        get
        {
            return this.state;
        }

        set
        {
            this.state = value;
        }
    }

    public void Init(ConundrumItemState state, string sid)
    {
        this.Sid = sid;
        this.SwitchState(state);
    }

    private void SetPicture(Sprite sprite)
    {
        switch (this.State)
        {
            // In the Correct state the material sprite shows only while Stock holds that material.
            // Otherwise only the outlines are visible.
            case ConundrumItemState.Correct:
                {
                    this.item.sprite2D = Stock.instance.CheckMaterial(int.Parse(sid)) ? sprite : null;
                    this.item.alpha = 1;
                    this.Silhouette.sprite2D = sprite;
                    this.Silhouette2.sprite2D = sprite;
                }
                break;
            case ConundrumItemState.Silhouette:
                {
                    this.item.sprite2D = null;
                    this.Silhouette.sprite2D = sprite;
                    this.Silhouette2.sprite2D = sprite;
                }
                break;
            // Any other state, such as Question, shows the question mark with no outlines.
            default:
                this.item.sprite2D = this.QuestionMark;
                this.Silhouette.sprite2D = null;
                this.Silhouette2.sprite2D = null;
                break;
        }

        this.item.MakePixelPerfect();
        this.Silhouette.MakePixelPerfect();
        this.Silhouette2.MakePixelPerfect();

        this.Silhouette.transform.localScale = SILHOUTTE_SIZE;
        this.Silhouette2.transform.localScale = SILHOUTTE_SIZE;
    }

    public void SetSilhouette(Sprite sprite)
    {
        this.item.sprite2D = sprite;
        this.item.MakePixelPerfect();
        this.item.alpha = 0.5f;
    }

    public void RemoveSilhouette()
    {
        // Restores the slot's look after a preview. Correct slots never get a preview, because
        // GetItemAroundPostion skips them.
        if (this.state == ConundrumItemState.Question)
            this.item.sprite2D = this.QuestionMark;
        else
            this.item.sprite2D = null;
        this.item.MakePixelPerfect();
        this.item.alpha = 1;
    }

    public void TryToPlace(string sid)
    {
        // A matching sid makes the slot Correct and flashes green. A wrong sid flashes red and
        // takes one unit of the dropped material from Stock. This happens before OnIncorrect, so
        // the window sees the reduced stock when deciding whether to disable tiles.
        if (this.Sid == sid)
        {
            this.SwitchState(ConundrumItemState.Correct);
            ConundrumWindow window = WindowManager.instance.GetWindow<ConundrumWindow>();

            window.OnCorrect(sid);

            tweenColor.to = successColor;
            tweenColor.ResetToBeginning(); 
            tweenColor.PlayForward();
        }    
        else
        {
            tweenColor.to = defeatColor;
            tweenColor.ResetToBeginning();
            tweenColor.PlayForward();

            Stock.instance.Take(int.Parse(sid), 1);

            ConundrumWindow window = WindowManager.instance.GetWindow<ConundrumWindow>();
            window.OnIncorrect(sid);
        }
    }

    public void OnShineComplete()
    {
        this.SetPicture(SpriteManager.instance.GetSprite(this.Sid));
    }

    /// <summary>
    /// Assigning State alone does not redraw the slot. This assigns it and then re-renders with the
    /// sprite for the slot's own sid.
    /// </summary>
    private void SwitchState(ConundrumItemState st)
    {
        this.State = st;
        this.SetPicture(SpriteManager.instance.GetSprite(this.Sid));
    }
}
