/*
 * Wraps the Facebook SDK: it initializes and activates the app on start and on resume, sends app
 * requests, posts to feeds, shares a store link and sends invites. A lazily found static instance
 * gives other code access, and OnFriendInit raises the FriendsReadComplete event. Each action that
 * needs a session first checks the login state; when logged out, it hands over to the social
 * networking component to sync user data instead of acting. App requests also need the
 * publish_actions permission, and without it they start a login that asks for it.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using LitJson;
using System.Linq;
using System;

public class FacebookManager : MonoBehaviour
{
    /// <summary>
    /// Both events start with an empty handler, so raising them never hits a null delegate even
    /// when nobody has subscribed.
    /// </summary>
    public static event System.Action FirstLoginFBAction = () => { };
    private static FacebookManager _instance;
    public static event System.Action FriendsReadComplete = () => { };

    private readonly List<string> perm = new List<string>() { "public_profile", "email", "user_friends", "user_birthday" };
    private const string queryMe = "/me?fields=id,name,gender,email,first_name,last_name,birthday";
    private const string PICTURE_RESOLUTION = "85";
    /// <summary>
    /// Builds a query suffix for a square picture at PICTURE_RESOLUTION pixels, giving
    /// width=85&amp;height=85.
    /// </summary>
    private const string pictureFB = "/picture?width=" + PICTURE_RESOLUTION + "&height=" + PICTURE_RESOLUTION;
    private const string queryMePicture = "/me/picture?width=" + PICTURE_RESOLUTION + "&height=" + PICTURE_RESOLUTION;
    private const string queryAppFriends = "/me/friends";
    private const string queryFeed = "/me/feed";

    public Dictionary<string, FacebookFriendData> facebookFriends = new Dictionary<string, FacebookFriendData>();

    public bool facebookFriendsComplete = false;
    public bool needFB = false;
    public bool isFriendsReadComplete;

    private const string appURL = "https://play.google.com/store/apps/details?id=com.drasarex.TotemFarm";
    private const string imageURL = "https://images.example/share-image.jpg";
    private string messageLocale;
    private string objectid;

    /// <summary>
    /// Searched for in the scene on first access and then cached. While no FacebookManager is
    /// found, the getter returns null and searches again on each access.
    /// </summary>
    public static FacebookManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<FacebookManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Raises FriendsReadComplete for all subscribers. The empty default handler lets this run with
    /// no subscribers.
    /// </summary>
    public static void OnFriendInit()
    {
        FriendsReadComplete();
    }

    /// <summary>
    /// Sends a request to the given recipients, with optional filters and exclusions, and handles
    /// three cases. Logged in with publish_actions, it sends the request. Logged in without that
    /// permission, it starts a login asking for it, and the request itself is not sent in this
    /// call. Logged out, it starts a user data sync.
    /// </summary>
    public void FacebookAppRequest(
      string message,
      IEnumerable<string> to,
      IEnumerable<object> filters = null,
      IEnumerable<string> excludeIds = null,
      int? maxRecipients = null,
      string data = "test",
      string title = "")
    {
        if (FB.IsLoggedIn)
        {
            if (AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
            {
                FB.AppRequest(message, to, filters, excludeIds, maxRecipients, data, title, this.AppRequestCallback);
            }
            else
            {
                FB.LogInWithPublishPermissions(new List<string>() { "publish_actions" }, SocialNetworking.instance.LoginCallback);
            }
        }
        else
        {
            SocialNetworking.instance.StartSyncUserData();
        }
    }

    /// <summary>
    /// Uses the same login and permission flow as the first overload, but sends an Open Graph
    /// action request about objectID to the listed recipients.
    /// </summary>
    public void FacebookAppRequest(
  string message,
  IEnumerable<string> to,
  OGActionType actionType,
  string objectID,
  string data = "",
  string title = "")
    {
        if (FB.IsLoggedIn)
        {
            if (AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
            {
                FB.AppRequest(message, actionType, objectID, to, data, title, this.AppRequestCallback);
            }
            else
            {
                FB.LogInWithPublishPermissions(new List<string>() { "publish_actions" }, SocialNetworking.instance.LoginCallback);
            }
        }
        else
        {
            SocialNetworking.instance.StartSyncUserData();
        }
    }

    /// <summary>
    /// Has no explicit recipient list, so only filters, exclusions and maxRecipients shape who
    /// receives the action request about objectID.
    /// </summary>
    public void FacebookAppRequest(
string message,
OGActionType actionType,
string objectID,
IEnumerable<string> excludeIds = null,
IEnumerable<object> filters = null,
int? maxRecipients = null,
string data = "",
string title = "")
    {
        if (FB.IsLoggedIn)
        {
            if (AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
            {
                FB.AppRequest(message, actionType, objectID, filters, excludeIds, maxRecipients, data, title, this.AppRequestCallback);
            }
            else
            {
                FB.LogInWithPublishPermissions(new List<string>() { "publish_actions" }, SocialNetworking.instance.LoginCallback);
            }
        }
        else
        {
            SocialNetworking.instance.StartSyncUserData();
        }
    }

    /// <summary>
    /// Only logs the outcome, and treats a null or empty Error as success.
    /// </summary>
    private void AppRequestCallback(IAppRequestResult result)
    {
        if (string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("app request sent");
        }
        else
        {
            Debug.LogError(result.Error);
        }
    }
    public static bool IsLoggedToFB { get { return FB.IsLoggedIn; } }

    /// <summary>
    /// Posts to the user's own feed through the Graph API. The link and photo fields are added only
    /// when given, so a null argument leaves that field out. No callback is passed, so the result
    /// is not observed. When logged out, the post is dropped and a sync starts instead.
    /// </summary>
    public void ShareSelf(string massage, string link = null, string imageURL = null)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("message", massage);
        if (link != null)
        {
            data.Add("link", link);
        }
        if (imageURL != null)
        {
            data.Add("photo", imageURL);
        }
        if (FB.IsLoggedIn)
        {
            FB.API(FacebookManager.queryFeed, HttpMethod.POST, null, data);
        }
        else
        {
            SocialNetworking.instance.StartSyncUserData();
        }
    }

    /// <summary>
    /// Works like ShareSelf but posts to the friend's feed path; for example, friendId 123 gives
    /// /123/feed.
    /// </summary>
    public void ShareOnFriend(string friendId, string massage, string link = null, string imageURL = null)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("message", massage);
        if (link != null)
        {
            data.Add("link", link);
        }
        if (imageURL != null)
        {
            data.Add("photo", imageURL);
        }
        if (FB.IsLoggedIn)
        {
            FB.API("/" + friendId + "/feed", HttpMethod.POST, null, data);
        }
        else
        {
            SocialNetworking.instance.StartSyncUserData();
        }
    }

    /// <summary>
    /// Activates the app at once if the SDK is already initialized. Otherwise it initializes first
    /// and activates from the init callback, so activation always follows initialization.
    /// </summary>
    void Awake()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            FB.Init(() =>
            {
                FB.ActivateApp();
            });
        }
    }

    /// <summary>
    /// Repeats the Awake activation when the app resumes (pauseStatus false); pausing does nothing.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                FB.Init(() =>
                {
                    FB.ActivateApp();
                });
            }
        }
    }

    /// <summary>
    /// Shares the store link with a localized description and an image. The title is empty and the
    /// callback is null, so the share result is not handled.
    /// </summary>
    public void ShareFriends()
    {
        messageLocale = Lang.localeDictionary["storage:2827:text10"];
        Uri appLinkURI = new Uri(appURL);
        string title = string.Empty;
        string description = messageLocale;
        Uri imageLinkURI = new Uri(imageURL);
        FB.ShareLink(appLinkURI, title, description, imageLinkURI, null);
    }

    /// <summary>
    /// Checks SDK initialization rather than login, unlike the other actions. When the SDK is not
    /// initialized, it asks the social networking component to initialize it and sends no invite.
    /// </summary>
    public void InviteToApp()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            FB.Mobile.AppInvite(new Uri(appURL), null, InviteToAppCallback);
        }
        else
        {
            SocialNetworking.instance.FacebookInitialization();
        }
    }

    /// <summary>
    /// Invite results are ignored.
    /// </summary>
    private void InviteToAppCallback(IAppInviteResult result)
    {
    }
}
