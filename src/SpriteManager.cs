/*
 * Indexes inspector-assigned sprite lists by sprite name. It resolves item ids to sprites by
 * reading each item's "preview" name from the "storage" section of GameData's JSON.
 * InitializeSpriteManager must run before any lookup by id, because it fills storageData and both
 * dictionaries. The static helpers resize NGUI sprites to fit a bounding box.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using CustomLogger;

[ExecuteInEditMode]
public class SpriteManager : MonoBehaviour{

	//---------------Singleton----------------
	static SpriteManager _instance;
	/// <summary>
	/// Finds the component in the scene on first access and caches it. It returns null while no
	/// SpriteManager exists.
	/// </summary>
	public static SpriteManager instance{
		get{
			if(_instance == null){
				_instance = FindObjectOfType<SpriteManager>();
			}
			return _instance;
		}
	}
	//----------------------------------------


	public List<Sprite> materialsSprites;
	public List<Sprite> shopSprites;
	public List<Sprite> territoriesSprites;
	public Sprite shineForConfirmButton;
	public Sprite arrowSprite;

	public Dictionary<string, Sprite> materials = new Dictionary<string, Sprite>();
	public Dictionary<string, Sprite> shop = new Dictionary<string, Sprite>();
	private JsonData storageData;

	/// <summary>
	/// Requires GameData's JSON to be loaded. A repeated call, or two sprites sharing a name in one
	/// list, makes Dictionary.Add throw on the duplicate key.
	/// </summary>
	public void InitializeSpriteManager(){
		storageData = GameData.instance.jsonData["storage"];
		foreach(Sprite sprite in materialsSprites){
			materials.Add(sprite.name, sprite);
		}
		foreach(Sprite sprite in shopSprites){
			shop.Add(sprite.name, sprite);
		}
	}

	private Sprite GetMaterialSprite(int sid){
		return GetMaterialSprite(sid.ToString());
	}

	private Sprite GetMaterialSprite(string sid){
		// Unlike GetSprite, this lookup has no try/catch, so a missing id or preview field is not
		// handled here.
		string spriteName = storageData[sid]["preview"].ToString();
		if(materials.ContainsKey(spriteName)){
			return materials[spriteName];
		}else{
			return null;
		}
	}

	public Sprite GetMaterialSpriteByName(string preview){
		if(materials.ContainsKey(preview)){
			return materials[preview];
		}else{
			return null;
		}
	}

	private Sprite GetShopSprite(int sid){
		return GetShopSprite(sid.ToString());
	}

	private Sprite GetShopSprite(string sid){
		string spriteName = storageData[sid]["preview"].ToString();
		if(shop.ContainsKey(spriteName)){
			return shop[spriteName];
		}else{
			return null;
		}
	}
	
	public Sprite GetShopSpriteByName(string preview){
		if(shop.ContainsKey(preview)){
			return shop[preview];
		}else{
			return null;
		}
	}

	/// <summary>
	/// If reading the preview fails, the failure is logged and the lookup continues with an empty
	/// name. When both dictionaries hold the same name, the shop sprite wins.
	/// </summary>
	public Sprite GetSprite(string sid){
		string spriteName = string.Empty;
		try{
			spriteName = storageData[sid]["preview"].ToString();
		}catch{
			DebugLogger.Log(this, "Нет preview у объекта " + sid, LogColor.magenta, LogPriority.none);
		}
		if(shop.ContainsKey(spriteName)){
			return shop[spriteName];
		}else if (materials.ContainsKey(spriteName)){
			return materials[spriteName];
		}else{
			return null;
		}
	}

	public static void MakeSpritePerfect(UIBasicSprite spriteToRemake, int maxWidth = 10, int maxHeight = 10){
		spriteToRemake.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		spriteToRemake.MakePixelPerfect();
		// Sprites already within the limits keep their pixel-perfect size. For example, a 40x20
		// sprite with 10x10 limits takes the width branch and ends 10 wide, with its height
		// following the locked aspect ratio.
		if(spriteToRemake.height > maxHeight || spriteToRemake.width > maxWidth){
			if(spriteToRemake.height > spriteToRemake.width){
				spriteToRemake.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
				spriteToRemake.SetDimensions(10, maxHeight);
			}else{
				spriteToRemake.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
				spriteToRemake.SetDimensions(maxWidth, 10);
			}
		}
	}

	/// <summary>
	/// Unlike MakeSpritePerfect, this always rescales, so small sprites grow until their longer
	/// side reaches its limit. Equal sides take the width branch.
	/// </summary>
	public static void MakeSpritePerfectBigger(UIBasicSprite spriteToRemake, int maxWidth = 10, int maxHeight = 10){
		spriteToRemake.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		spriteToRemake.MakePixelPerfect();
		if(spriteToRemake.height > spriteToRemake.width){
			spriteToRemake.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
			spriteToRemake.SetDimensions(10, maxHeight);
		}else{
			spriteToRemake.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			spriteToRemake.SetDimensions(maxWidth, 10);
		}
	}

	/// <summary>
	/// Each case builds a name with a clamped suffix. For example, 26 with the default itemNumber 3
	/// gives "gold_03", and itemNumber 5 or more clamps to "gold_01". For 28 and 177, any
	/// itemNumber of 2 or more yields suffix 1. Other ids fall back to the storage preview lookup.
	/// </summary>
	public Sprite GetSpriteSubstitution(int materialSid, int itemNumber = 3){
		Sprite substitution;
		switch(materialSid){
			case 26:
				substitution = GetShopSpriteByName("gold_0" + Mathf.Max(1, 6 - itemNumber));
				break;
			case 27:
				substitution = GetShopSpriteByName("crystal_0" + Mathf.Max(1, 6 - itemNumber));
				break;
			case 28:
				substitution = GetShopSpriteByName("energy" + Mathf.Max(1, 3 - itemNumber));
				break;
			case 177:
				substitution = GetShopSpriteByName("cookie" + Mathf.Max(1, 3 - itemNumber));
				break;
			default:
				substitution = GetSprite(materialSid.ToString());
				break;
		}
		return substitution;
	}
}
