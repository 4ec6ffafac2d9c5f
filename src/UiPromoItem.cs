/*
 * Fills one promo offer cell from the sid. It sets the title from the storage JSON, the sprite, a
 * tooltip and the count, and it styles bonus cells with a ribbon, a plus and a paper backing. A
 * few sids get shop artwork and repeating star particles, and bonus cells are nudged right shortly
 * after Start.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIPromoItem : MonoBehaviour
{
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel countLable;
    [SerializeField]
    private UI2DSprite image;
    [SerializeField]
    private UISprite background;
    [SerializeField]
    private GameObject ribbon;
    [SerializeField]
    private GameObject plus;

    private bool _isBonus;

    public void Initialize(string sid, int count, bool isBonus)
    {
        _isBonus = isBonus;

        titleLabel.text = GameData.instance.jsonData["storage"][sid]["title"].ToString();
        image.sprite2D = SpriteManager.instance.GetSprite(sid);
		// The tooltip window is the object four parents up, using the wide description layout.
		image.GetComponent<ClickTipOnCollider>().Initialization( transform.parent.parent.parent.parent.gameObject, int.Parse(sid), true, true );

        // Four specific sids swap in shop artwork. The first three also start a star effect, but
        // only on an active object, because coroutines cannot start on an inactive GameObject.
        switch (int.Parse(sid))
        {
            case 26:
                image.sprite2D = SpriteManager.instance.GetShopSpriteByName("gold_03");
                if(gameObject.activeSelf)
                	StartCoroutine(EffectStarCor(new Vector2(1.7f, 36.4f), ParticleType.CoinsStar));
                break;
            case 27:
                image.sprite2D = SpriteManager.instance.GetShopSpriteByName("crystal_03");
                if(gameObject.activeSelf)
                	StartCoroutine(EffectStarCor(new Vector2(5.8f, 20), ParticleType.GemsStar));
                break;
            case 28:
                image.sprite2D = SpriteManager.instance.GetShopSpriteByName("energy1");
				if( gameObject.activeSelf )
                	StartCoroutine( EffectStarCor( new Vector2(10, 11.8f), ParticleType.StarWhite ) );
                break;
            case 150:
                image.sprite2D = SpriteManager.instance.GetShopSpriteByName("cookie1");
                break;
            default:
                break;
        }

        // Shows the count with an "x" prefix, for example "x5".
        countLable.text = 'x' + count.ToString();

        NGUITools.SetActive(ribbon, isBonus);
        NGUITools.SetActive(plus, isBonus);
        // Bonus cells use the paper backing, and plain cells use the item backing.
        background.spriteName = isBonus ? "PaperBacking" : "ItemBacking";
    }

	/// <summary>
	/// Emits one particle burst, then waits a random 3 to 6 seconds, and repeats until the
	/// component is found disabled at the next check.
	/// </summary>
	IEnumerator EffectStarCor(Vector2 offset, ParticleType type)
	{
		while(this.enabled)
		{
			ParticleManager.instance.GenerateParticleForSprite( type, image, offset, "OverUILayer" );
			yield return new WaitForSeconds(UnityEngine.Random.Range(3f,6f));
		}
		yield return null;
	}

    /// <summary>
    /// _isBonus must be set by Initialize before Start runs, or no shift happens.
    /// </summary>
    void Start()
    {
        if (_isBonus)
        {
            StartCoroutine(UpdatePos());
        }
    }

    public IEnumerator UpdatePos()
    {
        // Moves the cell 25 units right after a 0.1 second delay.
        yield return new WaitForSeconds(0.1f);
        transform.localPosition += new Vector3(25, 0, 0);
    }
}
