/*
 * Mission item contract: its sid, count held, quest and mission IDs, LitJSON data, tips and the
 * closing of windows.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public interface IMissionItem
{
    int GetSid();
    int GetHave();
    int GetQuestId();
    int GetMissionId();
    void ShowItemTip();

    List<int> GetTweenUnitSid();
    JsonData GetJsonData();
    void CloseSimpleWindow(Window wnd, bool CascadeClose);
}
