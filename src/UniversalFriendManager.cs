/*
 * Chooses which placeholder texture a friend's avatar UITexture shows. Callers pass an icon state,
 * and for the DEFAULT state a second state picks between the add, question-mark and plain default
 * images. The textures are assigned on the scene component, and other code reaches it through the
 * lazily found instance.
 */
using UnityEngine;

public class UniversalFriendManager : MonoBehaviour
{
    #region Singleton

    private static UniversalFriendManager _instance;

    /// <summary>
    /// Finds the component in the scene on first access and caches it. If none exists, the lookup
    /// returns null and runs again on the next access.
    /// </summary>
    public static UniversalFriendManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<UniversalFriendManager>();
            }

            return _instance;
        }
    }

    #endregion

    #region Fields

    public Texture defaultFBSprite;
    public Texture downloadingSprite;
    public Texture defaultSprite;
    public Texture defaultAddSprite;
    public Texture defaultQuestionMark;
    public Texture zikimoSprite;

    public enum stateIcon
    {
        DEFAULTFBICON,
        DOWNLOADING,
        DEFAULT
    }

    public enum additionalState
    {
        QUESTIONMARK,
        ADDICON,
        NONE
    }

    #endregion

    #region Methods

    /// <summary>
    /// Maps the second state to one of the assigned textures. A value outside the three cases
    /// leaves the result null.
    /// </summary>
    private Texture GetAdditionalTexture(additionalState addState)
    {
        Texture defaultAddTexture = null;
        switch (addState)
        {
            case additionalState.ADDICON:
                defaultAddTexture = defaultAddSprite;
                break;
            case additionalState.QUESTIONMARK:
                defaultAddTexture = defaultQuestionMark;
                break;
            case additionalState.NONE:
                defaultAddTexture = defaultSprite;
                break;
        }

        return defaultAddTexture;
    }

    /// <summary>
    /// Only DEFAULT reads addState, so with the default argument NONE it shows defaultSprite;
    /// DEFAULTFBICON and DOWNLOADING ignore it. The texture is written straight to photo, so photo
    /// must not be null.
    /// </summary>
    public void SetPhoto(UITexture photo, stateIcon state, additionalState addState = additionalState.NONE)
    {
        Texture texturePhoto = null;
        switch (state)
        {
            case stateIcon.DEFAULTFBICON:
                texturePhoto = defaultFBSprite;
                break;
            case stateIcon.DOWNLOADING:
                texturePhoto = downloadingSprite;
                break;
            case stateIcon.DEFAULT:
                texturePhoto = GetAdditionalTexture(addState);
                break;
        }

        photo.mainTexture = texturePhoto;
    }

    #endregion
}
