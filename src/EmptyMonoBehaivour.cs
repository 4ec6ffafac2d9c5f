/*
 * A MonoBehaviour with no members, so attaching it gives a GameObject no behaviour.
 */
using UnityEngine;

public class EmptyMonoBehaivour : MonoBehaviour
{
}
