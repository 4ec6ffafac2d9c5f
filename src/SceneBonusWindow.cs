/*
 * Plays a short reveal animation for one bonus item and then closes itself. OpenWindow takes the
 * SID from the highlightItemSid parameter and calls Init. Init attaches the particle prefab and
 * starts the StartTweens coroutine. That coroutine resets every animated part, loads the sprite
 * and title, runs staged iTween scale, rotate and move tweens, then destroys the particles and
 * closes the window. Start positions captured in Awake let each opening begin from the same
 * layout.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class SceneBonusWindow : Window
{
    public UI2DSprite mainItem; //иконка предмета
    public UILabel itemLabel; //текст предмета
    public GameObject container;
    public GameObject blessShine; //иконка блеска предмета
    /// <summary>
    /// Init takes the three particle systems from children 0, 1 and 2 of the spawned prefab.
    /// isPlayParticle guards them when the prefab has no children.
    /// </summary>
    private ParticleSystem stars;
    private ParticleSystem sparks;
    private ParticleSystem trails;
    private GameObject sceneParticles;
    private Vector3 startItemPosition,
                    startLabelPosition,
                    startShinePosition;

    private StoneBonusItems _iteml;

    private bool isPlayParticle = true;

    private void Awake()
    {
        // These are captured once, before any tween moves the objects, so SetObjectToStartPosition
        // can restore them on every later opening.
        startLabelPosition = itemLabel.transform.position;
        startItemPosition = mainItem.transform.position;
        startShinePosition = blessShine.transform.position;
    }

    public void Init(int bonusItemSid)
    {
        GameObject prefab = ParticleManager.instance.GetParticle(ParticleType.SceneBonusParticle);
        sceneParticles = NGUITools.AddChild(gameObject, prefab);

        // An empty prefab leaves stars, sparks and trails unassigned, so PlayParticles must skip
        // them.
        if(sceneParticles.transform.childCount == 0)
        {
            isPlayParticle = false;
        }
        else
        {
            isPlayParticle = true;
            // Places the effect at the window's origin at unit scale.
            sceneParticles.transform.localPosition = Vector3.zero;
            sceneParticles.transform.localScale = Vector3.one;
            stars = sceneParticles.transform.GetChild(0).GetComponent<ParticleSystem>();
            sparks = sceneParticles.transform.GetChild(1).GetComponent<ParticleSystem>();
            trails = sceneParticles.transform.GetChild(2).GetComponent<ParticleSystem>();
        }

        StartCoroutine(StartTweens(bonusItemSid));
    }

    private void PlayParticles()
    {
        if (isPlayParticle)
        {
            stars.Play();
            trails.Play();
            sparks.Play();
        }
    }

    private void ChangeSpriteItem(Sprite sprite)
    {
        // Starts from a 309 by 309 box and shrinks only the shorter side to keep the sprite's
        // aspect ratio. Square sprites and the three listed names keep the full box.
        mainItem.height = 309;
        mainItem.width = 309;
        if (sprite.textureRect.width == sprite.textureRect.height)
        {
            return;
        }
        if (sprite.name == "3579" ||
            sprite.name == "3580" ||
            sprite.name == "3581")
        {
            return;
        }
        // For example, a 600 by 300 texture gives a ratio of 2.0, so the height becomes (int)(309
        // / 2.0) = 154 and the width stays 309.
        if (sprite.textureRect.width > sprite.textureRect.height)
            mainItem.height = (int)(mainItem.height / (sprite.textureRect.width / sprite.textureRect.height));
        else
            mainItem.width = (int)(mainItem.width / (sprite.textureRect.height / sprite.textureRect.width));
    }

    public IEnumerator StartTweens(int bonusItemSid)
    {
        // Timeline from the start: sound at 0s; sprite, title, shine growth and particles at
        // 0.45s; elastic item and label pop at 0.65s; endless shine spin at 1.1s; fly-out at 3.1s;
        // particle removal and close at 4.1s.
        SetObjectToStartPosition();
        SoundManager.Instance.PlaySingle("ItemWow");
        yield return new WaitForSeconds(0.45f);
        ChangeSpriteItem(ChooseSprite(bonusItemSid));
        mainItem.sprite2D = ChooseSprite(bonusItemSid);
        itemLabel.text = Lang.localeDictionary["storage:" + bonusItemSid + ":title"];
        iTween.ScaleTo(blessShine, iTween.Hash("scale", Vector3.one, "time", 0.7));
        PlayParticles();
        yield return new WaitForSeconds(0.2f);
        iTween.ScaleTo(itemLabel.gameObject, iTween.Hash("scale", Vector3.one,
                                                        "easetype", iTween.EaseType.easeOutElastic,
                                                        "time", 1));
        iTween.ScaleTo(mainItem.gameObject, iTween.Hash("scale", Vector3.one,
                                                        "easetype", iTween.EaseType.easeOutElastic,
                                                        "time", 1));
        yield return new WaitForSeconds(0.45f);
        // iTween RotateBy counts in full turns, so the shine makes one revolution every 8 seconds.
        // It keeps looping until its iTween component is removed.
        iTween.RotateBy(blessShine, iTween.Hash("z", 1f,
                                                 "time", 8f,
                                                 "easetype", "linear",
                                                 "looptype", iTween.LoopType.loop));
        yield return new WaitForSeconds(2);
        iTween.MoveTo(itemLabel.gameObject, iTween.Hash("y", 600f,
                                                        "movetopath", false,
                                                        "time", 0.7f,
                                                        "easetype", iTween.EaseType.easeInQuart));
        // The container shrinks to zero over 2s while it spins and moves toward the top panel's
        // position in 1s. The close below comes 1s later.
        iTween.ScaleTo(container, iTween.Hash("scale", Vector3.zero, "time", 2));
        iTween.RotateBy(container, iTween.Hash("z", 1f,
                                              "time", 2f,
                                              "easetype", "linear",
                                              "looptype", iTween.LoopType.loop));
        iTween.MoveTo(container, TopPanelBridge.UIPanel.GetPosition(-1), 1f);

        yield return new WaitForSeconds(1);
        // Init adds a new particle instance on each opening, so this one is destroyed here.
        Destroy(sceneParticles);
        CloseWindow();
    }

    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        base.OpenWindow(id);
        // A missing key, null parameters, or a non-string value (as yields null) all give an empty
        // string, and the window closes at once. A non-numeric string makes int.Parse throw.
        var str = contentParams != null && contentParams.ContainsKey("highlightItemSid")
                      ? contentParams["highlightItemSid"] as string
                      : string.Empty;
        if (!string.IsNullOrEmpty(str))
        {
            Init(int.Parse(str));
        }
        else
        {
            CloseWindow();
        }
    }

    void SetObjectToStartPosition()
    {
        // Leftover iTween components are removed first. Otherwise the looping rotations from a
        // previous run would keep spinning and fight the resets below.
        DeleteItweensOnObject(mainItem.gameObject);
        DeleteItweensOnObject(blessShine);
        DeleteItweensOnObject(itemLabel.gameObject);
        DeleteItweensOnObject(container);

        container.transform.localScale = Vector3.one;

        mainItem.transform.rotation = Quaternion.identity;
        // Item, label and shine start at zero scale so the ScaleTo tweens grow them in. The
        // container is put back to unit scale after the previous shrink.
        mainItem.transform.localScale = Vector3.zero;
        mainItem.transform.position = startItemPosition;

        itemLabel.transform.localScale = Vector3.zero;
        itemLabel.transform.position = startLabelPosition;

        blessShine.transform.localScale = Vector3.zero;
        blessShine.transform.position = startShinePosition;
    }

    private static void DeleteItweensOnObject(GameObject gameObject)
    {
        foreach (var iTween in gameObject.GetComponents<Component>().OfType<iTween>())
        {
            Destroy(iTween);
        }
    }

    public Sprite ChooseSprite(int sid)
    {
        var newSprite = (Sprite)null;

        // The SID is cast straight to the enum. SIDs that match the listed members load a large
        // sprite from Resources; any other value goes to SpriteManager by its string form.
        _iteml = (StoneBonusItems)sid;

        switch (_iteml)
        {
            case StoneBonusItems.Astrolabe:
                newSprite = Resources.Load<Sprite>("BigSprites/StoryItems/astrolabe");
                break;
            case StoneBonusItems.Backpack:
                newSprite = Resources.Load<Sprite>("BigSprites/StoryItems/Backpack");
                break;
            case StoneBonusItems.Compass:
                newSprite = Resources.Load<Sprite>("BigSprites/StoryItems/Compass");
                break;
            case StoneBonusItems.Diary:
                newSprite = Resources.Load<Sprite>("BigSprites/StoryItems/Diary");
                break;
            case StoneBonusItems.Gearwheels:
                newSprite = Resources.Load<Sprite>("BigSprites/StoryItems/gearwheels");
                break;
            case StoneBonusItems.Screwdriver:
                newSprite = Resources.Load<Sprite>("BigSprites/StoryItems/screwdriver");
                break;
            case StoneBonusItems.Torch:
                newSprite = Resources.Load<Sprite>("BigSprites/StoryItems/Torch");
                break;
            case StoneBonusItems.Map:
                newSprite = Resources.Load<Sprite>("BigSprites/StoryItems/Map");
                break;
            case StoneBonusItems.TubeLense:
                newSprite = Resources.Load<Sprite>("BigSprites/StoryItems/tube_lense");
                break;
            case StoneBonusItems.FlowerInGlass:
                newSprite = Resources.Load<Sprite>("BigSprites/Other/3579");
                break;
            case StoneBonusItems.CuriousMonkey:
                newSprite = Resources.Load<Sprite>("BigSprites/Other/3580");
                break;
            case StoneBonusItems.Chemists:
                newSprite = Resources.Load<Sprite>("BigSprites/Other/3581");
                break;
            default:
                newSprite = SpriteManager.instance.GetSprite(sid.ToString());
                break;
        }
        return newSprite;
    }
}
