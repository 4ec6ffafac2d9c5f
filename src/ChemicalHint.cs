/*
 * Shows the sprite for a chemical sid, scaled to fit 80 by 96 while keeping its aspect ratio. If a
 * lamp is assigned, it also shows whether stock holds that material. Setting Sid redraws at once,
 * and an empty string clears the sprite.
 */
using UnityEngine;

[RequireComponent(typeof(UI2DSprite))]
public class ChemicalHint :MonoBehaviour
{
    public UI2DSprite UI2DSprite;
    public UISprite LampSpriteRenderer;
    public Texture ActiveLamp;
    public Texture NonactiveLamp;

    private string sid;

    public string Sid
    {
        get
        {
            return sid;
        }
        set
        {
            sid = value;
            Display();
        }
    }

    private void Display()
    {
        if (sid != string.Empty)
        {
            Sprite sprite = SpriteManager.instance.GetSprite(this.Sid);

            this.UI2DSprite.sprite2D = sprite;

            if (LampSpriteRenderer != null)
            {
                ChangeLampSate();
            }

            // The scale is the smaller of 80 / width and 96 / height. A 160 by 120 sprite gets 0.5
            // rather than 0.8 and is drawn at 80 by 60.
            float width = 80f / sprite.rect.width;
            width = width > 96f / sprite.rect.height ? 96f / sprite.rect.height : width;

            float newWidth = sprite.rect.width * width;
            float newHeight = sprite.rect.height * width;

            this.UI2DSprite.width = (int)newWidth;
            this.UI2DSprite.height = (int)newHeight;
        }
        else
        {
            this.UI2DSprite.sprite2D = null;
        }
    }

    /// <summary>
    /// sid must parse as an int, or int.Parse throws FormatException.
    /// </summary>
    private void ChangeLampSate()
    {
        //замена спрайта лампочки 
        
        if (Stock.instance.CheckMaterial(int.Parse(sid)))
        {
            LampSpriteRenderer.spriteName = ActiveLamp.name;
        }
        else
        {
            LampSpriteRenderer.spriteName = NonactiveLamp.name;
        }
    }
}
