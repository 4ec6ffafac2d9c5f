/*
 * Shows one material icon at its sprite's native size, with a check mark when the stock holds the
 * material and a label plus 47% alpha when it does not. A press shows the material's tooltip, and
 * Search plays a click and opens item help.
 */
using UnityEngine;


public class ChemicalListItem : MonoBehaviour
{
	[SerializeField]
	private UI2DSprite sprite;

	[SerializeField]
	private GameObject mark;

	[SerializeField]
	private GameObject label;

	public int Sid { get; set; }

	public void Initialization(int sid)
	{
		Sid = sid;

		sprite.sprite2D = SpriteManager.instance.GetSprite(sid.ToString());
		sprite.width = (int)sprite.sprite2D.rect.width;
		sprite.height = (int)sprite.sprite2D.rect.height;
		
		mark.SetActive(Stock.instance.CheckMaterial(sid));
		label.SetActive(!Stock.instance.CheckMaterial(sid));
        sprite.color = !Stock.instance.CheckMaterial(sid) ? new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0.47f) : new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1f);
	}

    public void Search()
    {
        SoundManager.Instance.PlaySingle("Click");
        Helper.ItemDoubleHelp(Sid.ToString());
    }

	//Called from NGUI event DOWN
	private void OnPress(bool isDown)
	{
		if (!isDown)
		{
			return;
		}

		ToolTipManager.instance.showTime = 60;
		// Currencies anchor the tooltip on this item; other materials anchor it two levels up and
		// pass extra display options.
		if (Stock.IsCurrency(int.Parse(Sid.ToString())))
		{
      		ToolTipManager.instance.ShowToolTipBySidAuto(transform.gameObject, gameObject, Sid.ToString(), Vector2.one, new Vector2(0f, 50f));
		}
		else
		{
      		ToolTipManager.instance.ShowToolTipBySidAuto(transform.parent.parent.gameObject, gameObject, Sid.ToString(), Vector2.one, new Vector2(0f, 50f), true, 36, true);
		}
		
	}
}
