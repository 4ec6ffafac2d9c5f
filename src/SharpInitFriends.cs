/*
 * Waits one frame and then initializes the assigned SharpScroll, so other components' Start
 * methods have run first.
 */
using System.Collections;
using UnityEngine;

public class SharpInitFriends : MonoBehaviour
    {
        public SharpScroll shScroll;

        private IEnumerator Start()
        {
            yield return null;
            this.shScroll.InitializeScroll();
        }
    }
