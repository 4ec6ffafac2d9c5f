/*
 * Pet creation dialog: the player picks a sex with two toggle buttons and enters a name. GetPet
 * stores the name in EventsManager's pet data, closes the window and asks PrefabsManager to load
 * the chosen unit prefab. When loading finishes, CreateUnit duplicates the unit at RaycastSingle's
 * grid position, marks its Replace component as coming from the shop, makes it RaycastThrow's
 * active unit for replacement and records its sid.
 */
using System.Collections;
using UnityEngine;

public class PetChangeWindow : Window
{
    [SerializeField] private UIButton girl;
    [SerializeField] private UIButton boy;

    private Collider girlCollider;
    private Collider boyCollider;

    [SerializeField] private UI2DSprite dinoSprite;

    [SerializeField] private Sprite girlSprite;
    [SerializeField] private Sprite boySprite;

    [SerializeField] private UIInput dinoName;
    [SerializeField] private UILabel dinoNameLabel;

    [SerializeField] private UILabel labelChangeSex;
    [SerializeField] private UILabel getPet;

    private bool isBoy;

    private void Awake()
    {
        girlCollider = girl.GetComponent<Collider>();
        boyCollider = boy.GetComponent<Collider>();
    }

    /// <summary>
    /// The setter keeps the sprite and the buttons in step. The chosen side's button is shown
    /// pressed with its collider disabled, so it cannot be clicked again, while the other button
    /// stays clickable.
    /// </summary>
    private bool IsBoy
    {
        get { return isBoy; }

        set
        {
            if (value == true)
            {
                dinoSprite.sprite2D = boySprite;

                girlCollider.enabled = true;
                girl.SetState(UIButtonColor.State.Normal, true);

                boyCollider.enabled = false;
                boy.SetState(UIButtonColor.State.Pressed, true);
            }
            else
            {
                dinoSprite.sprite2D = girlSprite;

                girlCollider.enabled = false;
                girl.SetState(UIButtonColor.State.Pressed, true);

                boyCollider.enabled = true;
                boy.SetState(UIButtonColor.State.Normal, true);
            }

            isBoy = value;
        }
    }

    protected override void Initialization()
    {
        base.Initialization();

        dinoNameLabel.text = Lang.localeDictionary["flash:1532526455574"];
        labelChangeSex.text = Lang.localeDictionary["flash:1532526162297"];
        getPet.text = Lang.localeDictionary["flash:1532526335687"];

        // Each opening starts with the boy choice, because OpenWindow calls Initialization every
        // time.
        IsBoy = true;
    }

    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        base.OpenWindow(id, contentParams);
        Initialization();
    }

    public void ChangeSex()
    {
        IsBoy = !isBoy;
    }

    public void GetPet()
    {
        // An empty name returns without closing the window or creating anything.
        if (dinoName.value == string.Empty)
            return;
        EventsManager.Instance.petMaterialData.name = dinoName.value;

        CloseWindow(false);
        CreatePet();
    }

    private void CreatePet()
    {
        // Sid 3642 is used for boy and 3645 for girl. CreateUnit recomputes the sid from IsBoy
        // when the load callback runs.
        var sid = IsBoy ? 3642 : 3645;

        PrefabsManager.instance.canLoadPrefab = false;
        // prefabOnLoad stays true until CreateUnit clears it once the unit has been placed.
        PrefabsManager.instance.prefabOnLoad = true;
        PrefabsManager.instance.TryLoadUnit(sid.ToString(), CreateUnit);
    }

    private void CreateUnit()
    {
        int sid = IsBoy ? 3642 : 3645;

        var position = RaycastSingle.GetPositionInGrid(true);

        GameObject unit = DuplicateController.instance.DuplicateUnit(position, true, sid.ToString(), 26, 0, 1);
        
        var replace = unit.GetComponentInChildren<Replace>();
        replace.fromShop = true;
        replace.isStart = true;

        
        CameraScale.Instance.cameraControl.CenterToGameObject(unit, false);
        RaycastThrow.Instance.activeUnitForReplace = replace.gameObject;

        // The load flag is cleared only after the unit exists and has been handed to RaycastThrow.
        PrefabsManager.instance.prefabOnLoad = false;
        EventsManager.Instance.petMaterialData.sid = sid;
    }
}
