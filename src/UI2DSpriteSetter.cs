/*
 * A lazily created single instance that puts a sprite on an NGUI UI2DSprite and applies the
 * material AtlasManager reports for it. SetSprite assigns the sprite even when the atlas lookup
 * returns null, and then keeps the old material. SetSpriteByName and SetSpriteByID change nothing
 * when the lookup fails.
 */
using UnityEngine;

public class UI2DSpriteSetter
{
	private static UI2DSpriteSetter _instance;

	private UI2DSpriteSetter()
	{
	}

	/// <summary>
	/// Created on first access and never cleared; the private constructor makes this the only way
	/// to get one.
	/// </summary>
	public static UI2DSpriteSetter Instance
	{
		get
		{
			if (UI2DSpriteSetter._instance == null)
			{
				UI2DSpriteSetter._instance = new UI2DSpriteSetter();
			}
			return UI2DSpriteSetter._instance;
		}
	}

	public void SetSprite(UI2DSprite spriteComp, Sprite sprite)
	{
		spriteComp.sprite2D = sprite;
		AtlasManager.ASM_Return spriteByName = AtlasManager.Instance?.GetSpriteByName(sprite.name);
		if (spriteByName != null)
		{
			spriteComp.material = spriteByName.AtlasSpriteMaterial.material;
		}
	}

	public void SetSpriteByName(UI2DSprite spriteComp, string spriteName)
	{
		AtlasManager.ASM_Return spriteByName = AtlasManager.Instance?.GetSpriteByName(spriteName);
		if (spriteByName != null)
		{
			spriteComp.sprite2D = spriteByName.sprite;
			spriteComp.material = spriteByName.AtlasSpriteMaterial.material;
		}
	}

	public void SetSpriteByID(UI2DSprite spriteComp, string sid)
	{
		AtlasManager.ASM_Return spriteByID = AtlasManager.Instance?.GetSpriteByID(sid);
		if (spriteByID != null)
		{
			spriteComp.sprite2D = spriteByID.sprite;
			spriteComp.material = spriteByID.AtlasSpriteMaterial.material;
		}
	}
}
