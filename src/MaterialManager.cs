/*
 * A scene-wide holder, found on first use, for an outline material, a falling-sprite material and
 * the main font, all set in the Inspector.
 */
using UnityEngine;

public class MaterialManager : MonoBehaviour
{
    private static MaterialManager _instance;
    public static MaterialManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(MaterialManager)) as MaterialManager;
            }

            return _instance;
        }
    }

    public Material outlineMaterial;
    public Material fallingSpriteMaterial;
    public Font mainFont;

}
