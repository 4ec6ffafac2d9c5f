/*
 * Contract that exposes an integer sid and accepts another sid through TakeHand; it is internal to
 * its assembly.
 */
using UnityEngine;

interface IHandCaller
{
    int GetSid { get; }

    void TakeHand(int inSid);
}
