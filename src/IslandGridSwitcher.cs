/*
 * A coroutine started by Initialize polls SwitchGrid every frame and shows or hides the
 * IslandMarkup grid only when the flag differs from its last state. The grid is created lazily on
 * first use, so Initialize must run before the flag matters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IslandGridSwitcher : MonoBehaviour {

    public bool SwitchGrid;
    bool isInit;
    IslandMarkup islMark;
    IslandMarkup.Grid grid;

    bool isShown;

	
    public void Initialize(IslandMarkup.Grid grid, IslandMarkup isl_mark) {
        islMark = isl_mark;
        this.grid = grid;
        StartCoroutine("listenShow");
    }

    void showGrid(bool show)
    {
        if (!isInit)
        {
            islMark.CreateGrid(grid.mapCont, grid.island);
            isInit = true;
        }
        islMark.ShowGrid(grid.mapCont, show);
    }

    IEnumerator listenShow()
    {
        while (true)
        {
            if (SwitchGrid != isShown)
            {
                isShown = SwitchGrid;
                showGrid(SwitchGrid);
            }
            yield return null;
        }
    }
}
