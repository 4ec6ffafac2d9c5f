using UnityEngine;

public class MegaFieldItem : MonoBehaviour
{
}
