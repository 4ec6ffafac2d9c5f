/*
 * Places this object, and optionally transform2, at a per-level anchor each time it is enabled.
 * The first enable records the starting position and scale. Later enables restore them before
 * applying the current level's anchor, so levels outside 0..2 keep the starting layout.
 */
using UnityEngine;

public class PositionChanger : MonoBehaviour
{
    public Transform level1Position;
    public Transform level2Position;
    public Transform level3Position;

    public Transform transform2;
    public Transform level1Position2;
    public Transform level2Position2;
    public Transform level3Position2;

    public bool isChild;

    private Vector3 initPos;
    private Vector3 initPos2;
    private Vector3 initScale;
    void OnEnable()
    {  
        // Vector3.zero marks a value not yet recorded, so a start that really is zero is recorded
        // again on each enable.
        if(initPos == Vector3.zero)
        {
            initPos = transform.position;
        }
        
        if(isChild && initPos2 == Vector3.zero)
        {
            initPos2 = transform2.localPosition;
        }
        if(initScale == Vector3.zero)
        {
            initScale = transform.localScale;
        }

        // Resetting first means an unmatched level gets the starting layout rather than the
        // previous level's.
        transform.position = initPos;
        if(isChild)
        {
            transform2.localPosition = initPos2;
        }
        transform.localScale = initScale;

        // Takes the anchor's world position but its local scale.
        switch (EventsManager.Instance.ChemicalLaboratorySave.currentLvl)
        {
            case 0:
            transform.position = level1Position.position;
            transform.localScale = level1Position.localScale;
            break;

            case 1:
            transform.position = level2Position.position;
            transform.localScale = level2Position.localScale;
            break;

            case 2:
            transform.position = level3Position.position;
            transform.localScale = level3Position.localScale;
            break;
        }
        // transform2 is restored by local position but moved to the anchor's world position.
        if (isChild)
        {
            switch (EventsManager.Instance.ChemicalLaboratorySave.currentLvl)
            {
                case 0:
                transform2.position = level1Position2.position;
                transform2.localScale = level1Position2.localScale;
                break;

                case 1:
                transform2.position = level2Position2.position;
                transform2.localScale = level2Position2.localScale;
                break;

                case 2:
                transform2.position = level3Position2.position;
                transform2.localScale = level3Position2.localScale;
                break;
        }
        }
    }

}
