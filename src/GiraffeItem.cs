/*
 * Shows one required material with its owned/required count, greyed out while short. Search offers
 * help for the material. For certain sids it also jumps to a related unit, or to the shop when
 * that unit is absent. sid and count must be numeric strings, since int.Parse throws otherwise.
 */
using UnityEngine;

public class GiraffeItem : MonoBehaviour
{
	[SerializeField]
	private UI2DSprite sprite;
	[SerializeField]
	private UILabel countLabel;
	[SerializeField]
	private GameObject checkMark;
	private string sid;
	private string count;

	public bool isActive { get; set; }

	public void Initialization(string sid, string count)
	{
		this.sid = sid;
		this.count = count;
		sprite.sprite2D = SpriteManager.instance.GetSprite(sid);
		int materialCount = Stock.instance.GetMaterialCount(int.Parse(sid));
		// Example: 2 owned of 5 needed shows "2/5" and takes the grey branch.
		countLabel.text = materialCount + "/" + count;
		if (materialCount >= int.Parse(count))
		{
			isActive = true;
			checkMark.SetActive(true);
		}
		else
		{
			// The grey shader is applied on the sprite's first render. The handler then removes
			// itself, so it runs once.
			sprite.onRender += OnRender;
		}
		if (sid == "3537")
		{
			// Only sid "3537" gets a fixed sprite width of 86.
			sprite.width = 86;
		}
	}

	public void Search()
	{
		SoundManager.Instance.PlaySingle("Click");
		Helper.ItemDoubleHelp(sid);
		int unitSid = 0;
		// Maps the listed sids to a unit sid. Other sids leave it at 0 and skip the unit step.
		if (sid == "3545" || sid == "3546" || sid == "3547" || sid == "3548" || sid == "3549")
		{
			unitSid = 3544;
		}
		if (sid == "3519")
		{
			unitSid = 3517;
		}
		if (unitSid != 0)
		{
			WindowManager.instance.ClearQueue();
			Unit unit = UnitsManager.instance.FindBySid(unitSid);
			if (unit != null)
			{
				unit.OnHelp(true);
			}
			else
			{
				Helper.GoToShop(unitSid.ToString());
			}
		}
	}

	private void OnPress(bool isDown)
	{
		if (isDown)
		{
			ToolTipManager.instance.showTime = 60f;
			// Currency tooltips anchor to this object, and others anchor to its grandparent with
			// different flags.
			if (Stock.IsCurrency(int.Parse(sid)))
			{
				ToolTipManager.instance.ShowToolTipBySidAuto(base.transform.gameObject, base.gameObject, sid, Vector2.one, new Vector2(0f, 50f), false, -1, false);
			}
			else
			{
				ToolTipManager.instance.ShowToolTipBySidAuto(base.transform.parent.parent.gameObject, base.gameObject, sid, Vector2.one, new Vector2(0f, 50f), true, 36, true);
			}
		}
	}

	private void OnRender(Material mat)
	{
		sprite.onRender -= OnRender;
		sprite.shader = Shader.Find("CustomGrayscale");
	}
}
