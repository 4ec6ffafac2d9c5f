/*
 * Holds the shop items placed in this scroll container.
 */
using UnityEngine;

public class ShopScrollContainer : MonoBehaviour
    {
        public ShopItem[] ShopItems;
    }
