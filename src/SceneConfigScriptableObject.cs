/*
 * Asset naming a scene, its ID and which shop item types it shows.
 */
using UnityEngine;

public class SceneConfigScriptableObject : ScriptableObject
{
    public string SceneName;
    public string SceneID;
    public ShopItemType[] ShopItemTypes;
    public bool ShowAllShopItems;
}
