/*
 * Base for tip controllers, whose Handle and UnHandle hooks are empty by default.
 */
using UnityEngine;

public class TipController : MonoBehaviour
{
    public virtual void Handle(object param = null, string sid = "")
    {
    }

    public virtual void UnHandle()
    {
    }
}
