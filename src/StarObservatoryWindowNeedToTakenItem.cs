/*
 * One slot in the list of wanted targets, showing a sprite loaded from Resources by sid.
 * UpdateItem loads the sprite the same way and adds a punch-scale pulse, and UnloadSprite releases
 * the last sprite loaded.
 */
using UnityEngine;

public class StarObservatoryWindowNeedToTakenItem : MonoBehaviour
{
    [SerializeField]
    private UI2DSprite icon;
    [SerializeField]
    private UI2DSprite glowIcon;

    private Sprite loadedSprite;

    public void Initialize(string sid)
    {
        glowIcon.gameObject.SetActive(false);
        loadedSprite = Resources.Load<Sprite>("BigSprites/StarObservatoryWindow/" + sid);
        icon.sprite2D = loadedSprite;
    }

    public void UpdateItem(string sid)
    {
        glowIcon.gameObject.SetActive(false);
        loadedSprite = Resources.Load<Sprite>("BigSprites/StarObservatoryWindow/" + sid);
        icon.sprite2D = loadedSprite;
        // Punches the icon's scale by 1.5 on x and y over one second.
        iTween.PunchScale(icon.gameObject, new Vector3(1.5f, 1.5f, 0), 1);
    }

    public void UnloadSprite()
    {
        Resources.UnloadAsset(loadedSprite);
    }
}
