/*
 * Shared helper that assigns friend avatar placeholder textures. SetTextures fills a static
 * texture table once, and SetPhoto picks from that table by icon state, with the extra state
 * mattering only for the DEFAULT icon. A texture that was never set is assigned as null.
 */
using UnityEngine;

public class UniversalFriendItem
{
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

    public static Texture defaultFBSprite;
    public static Texture downloadingSprite;
    public static Texture defaultSprite;
    public static Texture defaultAddSprite;
    public static Texture defaultQuestionMark;

    public static void SetTextures(Texture _defaultFBSprite, Texture _downloadingSprite, Texture _defaultSprite, Texture _defaultAddSprite, Texture _defaultQuestionMark)
    {
        defaultFBSprite = _defaultFBSprite;
        downloadingSprite = _downloadingSprite;
        defaultSprite = _defaultSprite;
        defaultAddSprite = _defaultAddSprite;
        defaultQuestionMark = _defaultQuestionMark;
    }

    /// <summary>
    /// Maps the extra state to a texture: ADDICON gives the add icon, QUESTIONMARK the question
    /// mark, and NONE the plain default.
    /// </summary>
    static Texture GetAdditionalTexture(additionalState addState)
    {
        Texture additionalTexture = null;
        switch(addState)
        {
            case additionalState.ADDICON:
                additionalTexture = defaultAddSprite;
                break;
            case additionalState.QUESTIONMARK:
                additionalTexture = defaultQuestionMark;
                break;
            case additionalState.NONE:
                additionalTexture = defaultSprite;
                break;
        }
        return additionalTexture;
    }

    /// <summary>
    /// For example, (DEFAULT, ADDICON) gives defaultAddSprite, while DOWNLOADING gives
    /// downloadingSprite whatever addState is.
    /// </summary>
    public static void SetPhoto(UITexture photo, stateIcon state, additionalState addState = additionalState.NONE)
    {
        Texture texture = null;
        switch(state)
        {
            case stateIcon.DEFAULTFBICON:
                texture = defaultFBSprite;
                break;
            case stateIcon.DOWNLOADING:
                texture = downloadingSprite;
                break;
            case stateIcon.DEFAULT:
                texture = GetAdditionalTexture(addState);
                break;
        }
        photo.mainTexture = texture;
    }
}
