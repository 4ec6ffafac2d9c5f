/*
 * Puts a bouncing arrow sprite above a game object for a limited time, allowing only one arrow
 * through the tips controller's HasArrow flag.
 */
using UnityEngine;

public class UnitMarkArrow
{

    public static void MarkWithArrow(GameObject markObject, float lifeTime = 5f)
	{

        if (TipsController.instance.HasArrow)
            return;
	    
		var markSpriteRenderer = markObject.GetComponent<SpriteRenderer>();
		// Uses the sprite's top bound in local units, or the object's world y when it has no
		// sprite renderer.
		var markObjHeight = markSpriteRenderer != null ? markSpriteRenderer.sprite.bounds.max.y : markObject.transform.position.y ;

		var mark = new GameObject { name = "MarkArrow" };
		var markRenderer = mark.AddComponent<SpriteRenderer>();
	    markRenderer.material = MaterialManager.instance.fallingSpriteMaterial;
		markRenderer.sortingLayerName = "Cloud";
		markRenderer.sortingOrder = 33000;
		var markSprite = SpriteManager.instance.arrowSprite;
		// Half the arrow's pixel height at 0.01 units per pixel, so a 64 px arrow gives 0.32.
		var markSpriteHeight = markSprite.textureRect.height / 2 * 0.01f;
		markRenderer.sprite = markSprite;
	    mark.transform.parent = markObject.transform;
		mark.transform.eulerAngles = new Vector3(-20, 0, 90);
		mark.transform.localPosition = new Vector3(0, markObjHeight + markSpriteHeight, 0);

		PunchPosition(mark);


		// The arrow is destroyed after lifeTime seconds, 5 by default.
		MonoBehaviour.Destroy(mark, lifeTime);



        mark.AddComponent<ArrowMissionHelp>();

      
        TipsController.instance.HasArrow = true;
	}

    /// <summary>
    /// Loops a 2.5-second x-axis punch on the object.
    /// </summary>
    public static void PunchPosition(GameObject punchObject)
    {
        var punchOptions = new System.Collections.Hashtable { {"x", 1 }, { "looptype", iTween.LoopType.loop }, { "time", 2.5f } };
        iTween.PunchPosition(punchObject, punchOptions);
    }
}
