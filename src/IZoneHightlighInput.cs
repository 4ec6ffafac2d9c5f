/*
 * Zone highlight input with setup, teardown and an input check. Its OnDestroy matches Unity's
 * message name, so a MonoBehaviour implementing it also receives that call from Unity.
 */
using UnityEngine;

public interface IZoneHightlighInput
{
    void Init();

    void OnDestroy();

    void CheckInput();
}
