/*
 * Represents one slot in the friend scroll list. Initialization fills it from friend data and
 * loads the photo, and ResetToBlank turns it back into a free slot. Clicking an occupied slot
 * requests that friend's world, clicking a free slot starts an invite, and holding shows the
 * friend's name. The static canClick flag is shared by all slots, so one friend request blocks
 * every slot until the server data has been read.
 */
using System.Collections;
using UnityEngine;

public class FriendScrollItem : MonoBehaviour
{
    public string Id { get; private set; }
    public static bool canClick = true;
    public UITexture photo;
    public UILabel levelLabel;
    public GameObject freeBackSprite;
    public GameObject[] disabledObjectsIfFree;
    public bool IsHighlight;

    private bool   isFree = true;
    private string name;
    private int    level;

    public string photoLink;
    public GameObject tracks;

    public void Initialization(string id, InGameFriendData inData)
    {
        Id = id;
        isFree = false;
        name = inData.aka;
        level = inData.level;
        levelLabel.text = level.ToString();
        photoLink = inData.photoLink;

        // An empty link shows the default icon at once; a base64 link is decoded before loading.
        if (photoLink == string.Empty)
        {
            UniversalFriendManager.instance.SetPhoto(photo, UniversalFriendManager.stateIcon.DEFAULTFBICON,
                UniversalFriendManager.additionalState.NONE);
        }
        else if (SocialNetworking.IsBase64Encoded(photoLink))
        {
            photoLink = SocialNetworking.DecodingPhotoLink(photoLink);
        }

        // Stopping earlier coroutines keeps a previous photo load from overwriting this one.
        StopAllCoroutines();
        StartCoroutine(WaitLoad());

        foreach (var obj in disabledObjectsIfFree)
            NGUITools.SetActive(obj, true);

        NGUITools.SetActive(freeBackSprite, false);
    }

    public void Highlight(bool light)
    {
        photo.color = light ? Color.red : Color.white;
        IsHighlight = light;
    }

    IEnumerator WaitLoad()
    {
        // Id "1" uses the built-in texture at 76x80 and never downloads.
        if (Id == "1")
        {
            photo.mainTexture = UniversalFriendManager.instance.zikimoSprite;
            photo.SetDimensions(76, 80);
            yield break;
        }

        UniversalFriendManager.instance.SetPhoto(photo, UniversalFriendManager.stateIcon.DOWNLOADING,
            UniversalFriendManager.additionalState.NONE);
        using (var www = new WWW(photoLink))
        {
            yield return www;
            // A download error falls back to the default icon.
            if (string.IsNullOrEmpty(www.error))
            {
                photo.mainTexture = www.texture;
            }
            else
            {
                UniversalFriendManager.instance.SetPhoto(photo, UniversalFriendManager.stateIcon.DEFAULTFBICON,
                    UniversalFriendManager.additionalState.NONE);
            }
        }
 
    }

    void OnPress(bool isDown)
    {
        // Holding for 0.2 seconds shows the name tip; releasing earlier cancels it.
        if (isDown)
            Invoke("ShowPressTip", 0.2f);
        else
            CancelInvoke("ShowPressTip");
    }

    void ShowPressTip()
    {
        // Blank slots have no name, so no tip appears.
        if (!string.IsNullOrEmpty(name))
        {
            ToolTipManager.instance.ShowToolTip(gameObject, "  " + name, Vector2.one, new Vector2(-20, 50),
                false);
        }
    }

    void OnClick()
    {
        if (!canClick)
        {
            return;
        }
        SoundManager.Instance.PlaySingle("Click");
        if (!isFree)
        {
            // Clicking the friend that is already loaded does nothing.
            if (FriendData.instance.friendId != Id)
            {
                var h = new Hashtable
                {
                    {"friendId", Id},
                    {"worldId", "1"},
                    {"photo", photoLink}
                };
                // Data for a friend currently being visited is cleared before the new request.
                if (WorldManager.instance.worldState == WorldState.FRIEND_WORLD)
                {
                    FriendData.instance.ClearFriendData();
                }

                BlockFriendButtons();

                SocialNetworking.instance.LoadFriendDataWebRequest(h);
            }
        }
        else
        {
            OpenAddFriendChecked();
        }
    }

    private void BlockFriendButtons()
    {
        canClick = false;
        // FreeFriendButtons removes itself after its first call, so each block is released by one
        // ReadFriendServerData event.
        SocialNetworking.instance.ReadFriendServerData += FreeFriendButtons;
    }

    private void FreeFriendButtons()
    {
        canClick = true;
        SocialNetworking.instance.ReadFriendServerData -= FreeFriendButtons;
    }

    void OpenAddFriendChecked()
    {
        // The connection is checked first, then the Facebook login; only a logged-in player sends
        // the app request to non-users.
        if (NetworkManager.checkInternetQuick())
        {
            if (SocialNetworking.instance.IsFBLogged)
            {
				var to = new System.Collections.Generic.List<object> {"app_non_users"};
				FacebookManager.instance.FacebookAppRequest("Invited to play game", null, to, null, 10, string.Empty, Lang.localeDictionary["flash:1382952379781"]);
            }
            else
            {

                WindowManager.instance.AddWindowToQueue<LoginNoticeWindow>();
            }
        }
        else
        {

            WindowManager.instance.AddWindowToQueue<NoInternetWindow>();
        }
    }

    public void ResetToBlank()
    {
        // Clears everything Initialization set, and also hides tracks.
        Id = null;
        isFree = true;
        name = null;
        level = 0;
        levelLabel.text = null;
        photoLink = null;

        foreach (var obj in disabledObjectsIfFree)
            NGUITools.SetActive(obj, false);

        NGUITools.SetActive(freeBackSprite, true);
        NGUITools.SetActive(tracks, false);
    }
}
