/*
 * A clickable cloud of sprites and particles that sits above a unit. It scales itself to the
 * camera distance, hides and shows with the interface, can bob up and down, and offers static
 * helpers that place a cloud on top of a parent's sprites. Enabling and disabling the object adds
 * and removes Resize and SetVisible on the camera and interface events, so those handlers run only
 * while it is active. Start sizes the cloud from the main camera's z and lifts its sprites above
 * earlier clouds through a shared static counter. Reading Particles creates the particle system on
 * first use, so Resize and SetVisible can spawn it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Cloud : MonoBehaviour, IClickable
{
    /// <summary>
    /// Chooses how getCloudPos offsets the cloud; NULL skips the sprite scan and gives a zero
    /// offset.
    /// </summary>
    public enum CloudPos
    {
        BOTTOMCENTER,
        BOTTOMRIGHT,
        NULL
    }

    private ParticleSystem _particles;

    private GameObject productParticle;

    private bool isLocked;
    private bool isSubscribed;

    protected float lastScale;
    /// <summary>
    /// Shared by every Cloud: each ChangeSortingOrder call adds the current value to its sprites
    /// and then raises the value by STEP.
    /// </summary>
    static int ADDITIONAL_ORDER; 
    const int STEP = 10;


    /// <summary>
    /// Spawns the ProductReady particle prefab as a child of this object, keeps it in
    /// productParticle and returns the first ParticleSystem in its hierarchy.
    /// </summary>
    private ParticleSystem ParticlesInit()
    {
        var particle = ParticleManager.instance.GetParticle(ParticleType.ProductReady);
        productParticle = NGUITools.AddChild(this.gameObject, particle);
        return productParticle.GetComponentInChildren<ParticleSystem>();
    }
    
    public ParticleSystem Particles
    {
        get
        {
            // The first read builds the particles, and later reads reuse the cached system.
            return _particles ?? (_particles = ParticlesInit());
        }
        private set { _particles = value; }
    }
    

    protected virtual void Start()
    {
        SelfScale(Camera.main.transform.localPosition.z);
        ChangeSortingOrder();
    }
    private void OnEnable()
    {
        EnabledCloud();
    }

    private void OnDisable()
    {
        DisabledCloud();
    }


    protected virtual void EnabledCloud()
    {
        CameraScale.OnCamera += Resize;
        InterfaceManager.OnInterfaceSwitch += SetVisible;
    }

    protected virtual void DisabledCloud()
    {
        CameraScale.OnCamera -= Resize;
        InterfaceManager.OnInterfaceSwitch -= SetVisible;
    }



    protected virtual void Resize(float scale)
    {
        // The camera scale is damped by 0.75*0.9*0.85 (about 0.574) and divided by the parents'
        // scale, so the world size ignores parent scaling. With scale 1 and a parent scaled by 2
        // the local scale becomes about 0.287.
        scale = scale * 0.75f * 0.9f * 0.85f;
        scale *= Mathf.Abs(transform.localScale.x / transform.lossyScale.x);

        // Keeps the sign of the current X scale so a mirrored cloud stays mirrored, while Y and Z
        // stay positive.
        var scaleVector = new Vector3(1f * Mathf.Sign(transform.localScale.x), 1f, 1f);

        iTween.ScaleTo(gameObject, iTween.Hash("scale", scaleVector * scale, "time", 0.5f));

        if (Particles == null) return;
        var main = Particles.main;
        // Particle size follows the same factor: 2.8 * 0.574 gives about 1.61 at camera scale 1
        // with unscaled parents.
        main.startSize = 2.8f * scale;
    }
    
    public virtual void BlockCloud(bool locked)
    {
        isLocked = locked;
    }
    /// <summary>
    /// A locked cloud ignores interface switches. Otherwise particle emission and every child
    /// sprite renderer are turned on or off together.
    /// </summary>
    public virtual void SetVisible(bool isVisible)
    {
        if(isLocked) return;

        if (Particles != null)
        {
            var emission = Particles.emission;
            emission.enabled = isVisible;
        }

        var sprites = GetComponentsInChildren<SpriteRenderer>();

        foreach (var spr in sprites)
        {
            spr.enabled = isVisible;
        }
    }

    public virtual void ShowHideMaterial(bool show) { }

    public virtual void MouseUp()
    {
    }

    public virtual void MouseDown()
    {
        
    }


    /// <summary>
    /// Waits a random 10 to 20 seconds, punches Y by 0.5 over 2 seconds, then starts itself again,
    /// so once started it repeats.
    /// </summary>
    public virtual IEnumerator PunchPosition()
    {
        float randomTime = UnityEngine.Random.Range(10f, 20f);
        yield return new WaitForSeconds(randomTime);
        iTween.PunchPosition(this.gameObject, iTween.Hash("y", 0.5, "time", 2));
        StartCoroutine(PunchPosition());
    }
    public virtual void FlyAway() { }

    /// <summary>
    /// The flag keeps switchOffHandler from being added twice. It is never reset, so once the
    /// handler has removed itself, later calls add nothing.
    /// </summary>
    protected void SubscribeOnInterface()
    {
        if (isSubscribed) return;
        isSubscribed = true;
        InterfaceManager.OnInterfaceSwitch += switchOffHandler;
    }

    /// <summary>
    /// Removes itself on the first interface switch whatever happens next, so it reacts once. It
    /// flies away only outside the treasure island world, with an empty window queue and when the
    /// over-depth check passes.
    /// </summary>
    protected void switchOffHandler(bool enabled)
    {
        InterfaceManager.OnInterfaceSwitch -= switchOffHandler;

        if (WorldManager.instance.IsTreasureIslandWorld) return;

        if (WindowManager.instance.IsQueueEmpty() && OverDepthItems.instance.CheckIfOverdepthContaints())
        {
            FlyAway();
        }
    }

    /// <summary>
    /// Drops the one-shot handler in case it never fired, so the static event does not call a
    /// destroyed cloud.
    /// </summary>
    protected virtual void OnDestroy()
    {
        InterfaceManager.OnInterfaceSwitch -= switchOffHandler;
    }

    /// <summary>
    /// Maps camera distance to a scale in steps of 0.1 per unit: |z| 5–6 gives 0.9 and 9 or more
    /// gives 1.3, so z = -7.5 gives 1.1. Below 5, Resize is not called and the scale stays as it
    /// is.
    /// </summary>
    public void SelfScale(float cameraZPos)
    {
        cameraZPos = Mathf.Abs(cameraZPos);
        if (cameraZPos >= 5 && cameraZPos < 6)
        {
            Resize(0.9f);
        } 
        else if (cameraZPos >= 6 && cameraZPos < 7)
        {
            Resize(1.0f);
        } 
        else if (cameraZPos >= 7 && cameraZPos < 8)
        {
            Resize(1.1f);
        } 
        else if (cameraZPos >= 8 && cameraZPos < 9)
        {
            Resize(1.2f);
        }
        else if (cameraZPos >= 9)
        {
            Resize(1.3f);
        }
    }

    public static bool CheckCloud(SpriteRenderer _spriteRenderer)
    {
        if (_spriteRenderer == null) return false;
        return _spriteRenderer.tag == "Cloud";
    }

    /// <summary>
    /// The first cloud adds 0 to its sprites' order, the second 10 and the third 20, so each newer
    /// cloud draws above older ones.
    /// </summary>
    public virtual void ChangeSortingOrder()
    {
        var spriteRenderers = this.GetComponentsInChildren<SpriteRenderer>();
        foreach (var renderer in spriteRenderers)
            renderer.sortingOrder += ADDITIONAL_ORDER;
        ADDITIONAL_ORDER += STEP;
    }

    /// <summary>
    /// X comes from the parent's capsule collider center, or 0 without one. Y is the highest sprite
    /// top among the parent's sprites that are neither clouds nor confirm bars, plus the sprite's
    /// local Y unless it carries a Unit. The concatenated 0 keeps Max from failing on an empty list
    /// and keeps the top at 0 or above.
    /// </summary>
    public static Vector3 getTopOfSprite(GameObject parent, GameObject cloudGO, CloudPos cloudPosType)
    {
        float topOfParent = 0f;

        var capsuleComponent = parent.GetComponent<CapsuleCollider>();
        float adjustmentPosX = 0;
        //Если компонент не пустой получаем из него смещение по X
        if (capsuleComponent != null)
        {
            adjustmentPosX = capsuleComponent.center.x;
        }

        var spriteRenderers = parent.GetComponentsInChildren<SpriteRenderer>();
        topOfParent = spriteRenderers
            .Where(sr => sr.gameObject.tag != "Cloud" && sr.gameObject.tag != "ConfirmReplaceBar")
            .Select(sr => new { sr, sr.sprite })
            .Where(a => a.sprite != null)
            .Select(a => new { a, topSprite = a.sprite.bounds.max.y })
            .Select(a => new { a, addTop = a.a.sr.gameObject.GetComponent<Unit>() != null ? 0 : a.a.sr.transform.localPosition.y })
            .Select(a => a.a.topSprite + a.addTop)
            .Concat(new[] { topOfParent }).Max();

        //Задаем дефолтное значение
        if (cloudPosType == CloudPos.BOTTOMCENTER && topOfParent < 0.5f)
        {
            topOfParent = 0.5f;
        }

        var vect =  new Vector3(adjustmentPosX, topOfParent, 0);
        vect += getCloudPos(cloudGO, cloudPosType);
        return vect;
    }

    /// <summary>
    /// For both bottom positions, Y is the lowest of 0 and each cloud sprite's bottom edge
    /// (BOTTOMRIGHT) or minus a quarter of its height (BOTTOMCENTER), then negated to lift the
    /// cloud; X is the widest right edge. A 2-unit-tall sprite at BOTTOMCENTER gives (0, 0.5, 0).
    /// </summary>
    public static Vector3 getCloudPos(GameObject cloudGO, CloudPos posType)
    {
        float newAdjustmentPosY = 0; //Смещение по Y
        float newAdjustmentPosX = 0; //Смещение по X
        //Расчет смещения для BOTTOMCENTER и BOTTOMRIGHT
        if(posType == CloudPos.BOTTOMCENTER || posType == CloudPos.BOTTOMRIGHT)
        { 
            if (cloudGO.GetComponent<Cloud>() != null)
            {
                //Получаем все SpriteRenderer
                var spriteRenderers = cloudGO.GetComponentsInChildren<SpriteRenderer>();
                foreach (var sr in spriteRenderers)
                {
                    var spr = sr.sprite;
                    if(spr == null) continue;
                    float topSprite = posType == CloudPos.BOTTOMRIGHT ? spr.bounds.min.y : -spr.bounds.size.y/4;
                    if (topSprite < newAdjustmentPosY)
                    {
                        newAdjustmentPosY = topSprite;
                    }

                    float xPos = spr.bounds.max.x;
                    if (xPos > newAdjustmentPosX)
                    {
                        newAdjustmentPosX = xPos;
                    }
                }
            }
        }

        // Needs cloudGO to have a parent. An unmirrored parent flips the X offset left, so a right
        // edge of 0.8 gives x = -0.8; only BOTTOMRIGHT uses X.
        float mirrorKoof = cloudGO.transform.parent.transform.localScale.x > 0 ? -1 : 1;
        var adjustmentPos = new Vector3(
            posType == CloudPos.BOTTOMRIGHT ? (newAdjustmentPosX) * mirrorKoof : 0, 
            -newAdjustmentPosY,
            0
        );
        return adjustmentPos;
    }
}
