/*
 * Abstracts input as a position plus down, up and status flags.
 */
using UnityEngine;

public interface IInputController
{
    Vector3 InputPosition { get; }

    bool GetDown { get; }
    bool GetUp { get; }

    bool GetStatus { get; }
}
