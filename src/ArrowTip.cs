/*
 * Places the arrow parentSize.y/100 units above its parent, with a minimum of 2.5; a height of 400
 * gives 4, while 200 gives 2 and is raised to 2.5. It then rotates the arrow 90 degrees and loops
 * an x punch every 3 seconds.
 */
using UnityEngine;

public class ArrowTip : Tip
{
    public override void Initialize(object[] args)
    {
        base.Initialize(args);
        
        var localPosY = parentSize.y / 100;
        
        if (localPosY < 2.5f)
        {
            localPosY = 2.5f;
        }
        
        transform.localPosition = new Vector3(0f, localPosY, 0f);
        transform.localEulerAngles = new Vector3(0f, 0f, 90f);

        iTween.PunchPosition(gameObject, iTween.Hash(
            "x", 1,
            "looptype", iTween.LoopType.loop,
            "time", 3f));
    }
}
