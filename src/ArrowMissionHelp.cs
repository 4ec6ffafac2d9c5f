/*
 * When destroyed, clears the tips controller's HasArrow flag if that controller exists.
 */
using UnityEngine;

public class ArrowMissionHelp : MonoBehaviour
{
    public void OnDestroy()
    {
        if(TipsController.instance)
            TipsController.instance.HasArrow = false;
    }
}
