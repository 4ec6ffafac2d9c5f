/*
 * Tutorial unit notified of press and release; it is internal to its assembly. In the tutorial the raycast
 * hands a press to it alone (it hands it on to the unit's own handler itself).
 */
using UnityEngine;

interface ITutorialUnit : IClickable
{
    void MouseDown();

    void MouseUp();
}
