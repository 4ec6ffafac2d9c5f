using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(UI2DSprite))]
public class ChemicalColb : MonoBehaviour
{
    [SerializeField]
    private Sprite spriteLvl1;

    [SerializeField]
    private Sprite spriteLvl2;

    [SerializeField]
    private Sprite spriteLvl3;

    [SerializeField]
    private UI2DSprite backGround;

    [SerializeField]
    private ChemicalHint itemToPlace;

    [SerializeField]
    private ChemicalHint nextItem;

    [SerializeField]
    private UI2DSprite UI2DSprite;

    public ParticleSystem particles;

    [SerializeField]
    private ParticleSpawner particlesSpawner;

    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float fadeSpeed;

    private Level level;
    private BoxCollider collider;
    private ChemicalLaboratorySave chemicalLaboratorySave;

    public ChemicalReward chemicalReward;

    private LevelEnded callBack;

    public delegate void PlacedHandler();

    public static event PlacedHandler ChemicalPlaced;

    public delegate void LevelEnded();

    void Start()
    {
        collider = GetComponent<BoxCollider>();
    }

    public void Init(Level level, ChemicalLaboratorySave chemicalLaboratorySave, LevelEnded levelEnded)
    {
        this.level = level;
        this.chemicalLaboratorySave = chemicalLaboratorySave;

        itemToPlace.Sid = level.chemicalsToComplete[chemicalLaboratorySave.currentChemical].sid;
        if (level.chemicalsToComplete.Length > chemicalLaboratorySave.currentChemical + 1)
            nextItem.Sid = level.chemicalsToComplete[chemicalLaboratorySave.currentChemical + 1].sid;
        else
            nextItem.Sid = String.Empty;

        particles.Play();

        callBack = levelEnded;
        this.UI2DSprite.sprite2D = null;
        LevelSetup(chemicalLaboratorySave.currentLvl);
    }

    private void FixedUpdate()
    {
#if UNITY_EDITOR
        if (callBack != null && Input.GetKeyDown(KeyCode.S))
        {
            chemicalLaboratorySave.currentChemical = 99;
            callBack();
        }
#endif
    }

    public bool TryToPlace(Chemical chemical, Vector3 position)
    {
        if (Contains(position))
        {
            if (chemical.sid == itemToPlace.Sid)
            {
                chemicalLaboratorySave.currentChemical++;
                Stock.instance.Take(int.Parse(chemical.sid), 1);

                if (level.chemicalsToComplete.Length > chemicalLaboratorySave.currentChemical)
                    itemToPlace.Sid = nextItem.Sid;
                else
                    itemToPlace.Sid = String.Empty;

                if (level.chemicalsToComplete.Length > chemicalLaboratorySave.currentChemical + 1)
                    nextItem.Sid = level.chemicalsToComplete[chemicalLaboratorySave.currentChemical + 1].sid;
                else
                    nextItem.Sid = String.Empty;

                PlaceChemical(chemical.sid);
                ChemicalPlaced();
                chemicalReward.Add(chemical.persent);
                particlesSpawner.SpawnParticles();

                if (level.chemicalsToComplete.Length <= chemicalLaboratorySave.currentChemical)
                    callBack();

                return true;
            }

            this.UI2DSprite.sprite2D = null;
        }

        return false;
    }

    public bool Contains(Vector3 _position)
    {
        return _position.x < transform.position.x + collider.bounds.extents.x && transform.position.x - collider.bounds.extents.x < _position.x &&
     _position.y < transform.position.y + collider.bounds.extents.y && transform.position.y - collider.bounds.extents.y < _position.y;
    }

    public void PlaceChemical(string sid)
    {
        this.UI2DSprite.sprite2D = SpriteManager.instance.GetSprite(sid) ;
        this.UI2DSprite.alpha = 1f;
        this.UI2DSprite.MakePixelPerfect();
        StartCoroutine(Fade());
    }

    IEnumerator Fade()
    {
        while (this.UI2DSprite.alpha != 0)
        {
            this.UI2DSprite.alpha -= Mathf.Clamp(fadeSpeed * Time.deltaTime, 0, this.UI2DSprite.alpha);
            yield return null;
        }

        this.UI2DSprite.sprite2D = null;
        this.UI2DSprite.alpha = 1f;
    }

    public void PlaceSilhouette(string sid)
    {
        if (sid == null)
        {
            this.UI2DSprite.sprite2D = null;
            return;
        }

        this.UI2DSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
        this.UI2DSprite.alpha = 0.5f;
        this.UI2DSprite.MakePixelPerfect();
    }

    public void LevelSetup(int lvl)
    {
        switch (lvl)
        {
            case 0:
                backGround.sprite2D = spriteLvl1;
                backGround.width = (int)spriteLvl1.rect.width;
                backGround.height = (int)spriteLvl1.rect.height;
                break;
            case 1:
                backGround.sprite2D = spriteLvl2;
                backGround.width = (int)spriteLvl2.rect.width;
                backGround.height = (int)spriteLvl2.rect.height;
                break;
            case 2:
                backGround.sprite2D = spriteLvl3;
                backGround.width = (int)spriteLvl3.rect.width;
                backGround.height = (int)spriteLvl3.rect.height;
                break;
        }
    }
}
