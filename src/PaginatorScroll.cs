/*
 * Centers a paged NGUI scroll view on a chosen button and toggles its arrows; Initialization must
 * provide the button list before UpdateButtonScroll runs, and Start caches the UICenterOnChild and
 * the grid.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PaginatorScroll : MonoBehaviour
{
    [SerializeField] private UIScrollView scroll;

    private List<GameObject> allButtonsObjects;

    private UICenterOnChild centerOnCh;
    private UIGrid grid;
    public GameObject leftArrow;
    public GameObject rightArrow;

    private void Start()
    {
        centerOnCh = GetComponentInChildren<UICenterOnChild>();
        grid = scroll.GetComponentInChildren<UIGrid>();
    }

    public void Initialization(List<GameObject> buttons)
    {
        allButtonsObjects = buttons;
    }

    /// <summary>
    /// buttonNumber is 1-based. With nine or fewer buttons, both arrows hide and scrolling is
    /// turned off. Otherwise the target is clamped to 5 through Count-4; e.g. with 20 buttons, 2
    /// centers button 5 and hides the left arrow, and 18 centers button 16 and hides the right
    /// arrow.
    /// </summary>
    public void UpdateButtonScroll(int buttonNumber)
    {
        if (allButtonsObjects.Count <= 9)
        {
            NGUITools.SetActive(leftArrow, false);
            NGUITools.SetActive(rightArrow, false);
            if (scroll.enabled) scroll.enabled = false;
            return;
        }
        NGUITools.SetActive(leftArrow, true);
        NGUITools.SetActive(rightArrow, true);
        scroll.enabled = true;

        if (buttonNumber <= 5) NGUITools.SetActive(leftArrow, false);
        else if (buttonNumber >= allButtonsObjects.Count - 4) NGUITools.SetActive(rightArrow, false);

        if (buttonNumber < 5) buttonNumber = 5;
        else if (buttonNumber > allButtonsObjects.Count - 4) buttonNumber = allButtonsObjects.Count - 4;

        centerOnCh.CenterOn(allButtonsObjects[buttonNumber-1].transform);
    }
}
