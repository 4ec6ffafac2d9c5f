/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using LitJson;

public class FriendsPanel : MonoBehaviour
{
}
