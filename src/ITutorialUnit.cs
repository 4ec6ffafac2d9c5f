/*
 * Tutorial unit notified of press and release; it is internal to its assembly.
 */
using UnityEngine;

interface ITutorialUnit
{
    void MouseDown();

    void MouseUp();
}
