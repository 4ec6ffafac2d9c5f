/*
 * Lets an object expose the GameObject that a button tip should attach to.
 */
using UnityEngine;

public interface IButtonTip
{
    GameObject GetButtonForTip { get; }
}
