/*
 * UI drop item built from a sid and a count, and told when its animation ends.
 */
using LitJson;
using UnityEngine;

public interface IUIDropItem
{
    void Initialize(int sid, int count);

    void OnBasicAnimationFinish();
}
