/*
 * Resolves sprites across several atlases. Instance finds the scene's AtlasManager on first access
 * and builds a name-to-sprite table for each atlas. GetSpriteByID turns a storage id into the
 * preview name from GameData's storage section, and GetSpriteByName returns the first atlas, in
 * list order, that holds that name, along with the sprite.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// spriteTable is a Dictionary, which Unity does not serialize; it stays empty until Initialize
/// fills it.
/// </summary>
[System.Serializable]
public class AtlasSpriteMat
{
	public Texture2D atlas;
	public Material material;
	public Sprite[] sprites;
	public Dictionary<string, Sprite> spriteTable;
}

public class AtlasManager : MonoBehaviour
{
	public List<AtlasSpriteMat> AtlasSpriteMaterial;	
	private static AtlasManager _instnace = null;

	public static AtlasManager Instance 
	{
		get
		{
			// Initialize runs only when the object is first found, so the tables are built once;
			// with no AtlasManager in the scene, the error is logged and callers get null.
			if (_instnace == null) 
			{
				_instnace = FindObjectOfType<AtlasManager> ();

				if (_instnace == null) 
				{
					Debug.LogError ("AtlasManager: There is no \"AtlasManager object in scene\"");
					return null;
				}
				_instnace.Initialize ();
			}
			return _instnace;
		}
	}

    /// <summary>
    /// Returns null when the id is not a key under storage; otherwise it returns that entry's
    /// preview value as a string.
    /// </summary>
    public string GetSpriteName(string sid)
    {
        JsonData jd = GameData.instance.jsonData["storage"];
        if (!jd.Keys.Contains(sid))
        {
            return null;
        }

        jd = jd[sid];
        return jd["preview"].ToString();
    }

    public ASM_Return GetSpriteByID(string sid)
    { 
        string spriteName = GetSpriteName(sid);
        if (spriteName == null)
        {
            return null;
        }

        ASM_Return asmRet = GetSpriteByName(spriteName);
        return asmRet;
    }

	/// <summary>
	/// The first atlas in list order that holds the name wins; null means no atlas has it.
	/// </summary>
	public ASM_Return GetSpriteByName(string spriteName)
	{
        ASM_Return returnValue = null;
        foreach (AtlasSpriteMat atlasSpriteMat in AtlasSpriteMaterial)
        {
            if (atlasSpriteMat.spriteTable.ContainsKey(spriteName))
            {
                returnValue = new ASM_Return();
                returnValue.sprite = atlasSpriteMat.spriteTable[spriteName];
                returnValue.AtlasSpriteMaterial = atlasSpriteMat;
                break;
            }

        }
		return returnValue;
	}

    public class ASM_Return
    {
        public Sprite sprite { get; set; }
        public AtlasSpriteMat AtlasSpriteMaterial { get; set; }
    }
		
	protected void Initialize()
	{		
		foreach (AtlasSpriteMat atlasSpriteMat in AtlasSpriteMaterial) 
		{
			atlasSpriteMat.spriteTable = new Dictionary<string, Sprite>(atlasSpriteMat.sprites.Length);
			
			if(atlasSpriteMat.sprites == null)
				continue ;
			
			foreach(Sprite sprite in atlasSpriteMat.sprites)
			{
				// If an atlas holds two sprites with the same name, the first one is kept.
				if(atlasSpriteMat.spriteTable.ContainsKey(sprite.name) == false)
					atlasSpriteMat.spriteTable.Add(sprite.name, sprite);
			}
		}
	}
}
