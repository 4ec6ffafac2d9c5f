/*
 * Shows a loading overlay while the player travels to another island or a friend, then fades it
 * out once loading ends. OpenWindow reads the content params and calls Initialization.
 * Initialization sets the title, subscribes FlyAway to UnitPool.OnAllUnitsLoad, loads the teleport
 * picture and starts the FlyHere fade-in. For island travel, TravelManager.OnTerritoryLoad calls
 * UnparentWindow, which detaches the window so it survives the scene change. FlyAway then reverses
 * the tweens, drops both subscriptions, unloads the picture and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class TravelLoadWindow : Window
{
    public UI2DSprite teleportSprite;
    private Sprite loadedSprite;
    public UILabel titleLabel;
    public GameObject sprite;
    public TweenAlpha[] tweenClouds;
    public TweenAlpha tweenSprite;

    /// <summary>
    /// The "Simple Loading" id is checked before goToFriend. That path uses a generic title and
    /// unparents at once, because it never hears OnTerritoryLoad. Otherwise the title comes from
    /// the island's "title" entry in the storage JSON.
    /// </summary>
    public void Initialization(string islandId, bool goToFriend = false)
    {
        if (islandId == "Simple Loading")
        {
            titleLabel.text = Lang.localeDictionary["flash:1482426331044"];
            UnparentWindow(islandId);
        }
        else
        {
            if (goToFriend)
            {
                titleLabel.text = Lang.localeDictionary["flash:1382952380329"];
            }
            else
            {
                JsonData storage = GameData.instance.jsonData["storage"][islandId];

                string islandName = storage["title"].ToString();
                titleLabel.text = Locale.__e("flash:1432132991867", islandName);
            }
        }

        Subscribe();
        SetPicture();
        // Started by name so that FlyAway can stop it with StopCoroutine("FlyHere"), which Unity
        // needs for coroutines started from a string.
        StartCoroutine("FlyHere");
    }

    void Subscribe()
    {
        UnitPool.OnAllUnitsLoad += FlyAway;
    }

    void Unscribe()
    {
        UnitPool.OnAllUnitsLoad -= FlyAway;
        TravelManager.OnTerritoryLoad -= UnparentWindow;
    }

    IEnumerator FlyHere()
    {
        // Waits three frames before starting the fade-in tweens.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        foreach (TweenAlpha a in tweenClouds)
        {
            a.duration = 0.5f;
            a.delay = 0.1f;
            NGUITools.SetActive(a.gameObject, true);
            a.ResetToBeginning();
            a.PlayForward();
        }
        tweenSprite.duration = 0.5f;
        tweenSprite.delay = 0.1f;
        NGUITools.SetActive(sprite, true);
        tweenSprite.ResetToBeginning();
        tweenSprite.PlayForward();
    }

    void SetPicture()
    {
        loadedSprite = Resources.Load < Sprite > ("BigSprites/TravelSprites/Teleport");
        teleportSprite.sprite2D = loadedSprite;
        teleportSprite.SetDimensions(702, 522);
    }

    /// <summary>
    /// Unity's overloaded equality makes this == null true once the object is destroyed, so a late
    /// OnTerritoryLoad call returns without touching it. DontDestroyOnLoad needs a root object, so
    /// the parent is cleared first.
    /// </summary>
    public void UnparentWindow(string arg)
    {
        try
        {
            if (this == null)
                return;
        }
        catch
        {
            return;
        }
        gameObject.transform.parent = null;
        DontDestroyOnLoad(gameObject);
        gameObject.name = "TravelLoadWindow_clone";
    }

    void FlyAway()
    {
        try
        {
            StopCoroutine("FlyHere");
        }
        catch
        {
            
        }
        Unscribe();
        // The sprite reference is cleared before Resources.UnloadAsset so the UI does not keep
        // pointing at an unloaded asset. The object is destroyed after tweenSprite.duration (0.5
        // s), when the reverse fade has played out.
        NGUITools.SetActive(titleLabel.transform.parent.gameObject, false);
        foreach (TweenAlpha a in tweenClouds)
        {
            a.delay = 0f;
            a.duration = 0.5f;
            a.PlayReverse();
        }

        tweenSprite.delay = 0f;
        tweenSprite.duration = 0.5f;
        tweenSprite.PlayReverse();

        teleportSprite.sprite2D = null;
        Resources.UnloadAsset(loadedSprite);
        Destroy(gameObject, tweenSprite.duration);
    }

    public override void OpenWindow(int id, System.Collections.Hashtable contentParams)
    {
        base.OpenWindow(id, contentParams);

        if (contentParams.ContainsKey("simpleLoading"))
        {
            Initialization(contentParams["simpleLoading"] as string, true);
        }
        else
        {
            // Only the island path subscribes to OnTerritoryLoad. Unscribe removes the handler on
            // both paths, and removing a handler that was never added does nothing.
            TravelManager.OnTerritoryLoad += UnparentWindow;

            if (contentParams.ContainsKey("goToFriend"))
            {
                bool goToFriend = (bool)contentParams["goToFriend"];
                Initialization(contentParams["islandId"] as string, goToFriend);
            }
            else
            {
                Initialization(contentParams["islandId"] as string);
            }
        }


    }
    /// <summary>
    /// Overridden with an empty body, so nothing runs for this window on that step.
    /// </summary>
    protected override void SafeScaleOpen()
    {
    }
}
