/*
 * The checks WindowManager runs around its queue, so one broken window (no prefab, no Window
 * component, destroyed, failing to open) is dropped instead of stalling the queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class WindowErrorsController
{
    public static bool IsPrefabNotNull(GameObject prefab)
    {
        if (prefab == null)
        {
            Debug.LogError("WindowManager: no prefab registered for the requested window");
            return false;
        }

        return true;
    }

    public static Window GetScript(GameObject go)
    {
        return go.GetComponent<Window>();
    }

    public static bool IsWindowCorrect(Window window)
    {
        return window != null;
    }

    /// <summary>
    /// Drops the entries whose window has been destroyed.
    /// </summary>
    public static List<WindowQueueObject> CheckWindowsQueue(List<WindowQueueObject> queue)
    {
        return queue.Where(wo => wo.Window != null).ToList();
    }

    /// <summary>
    /// Only a window on screen reacts to another window opening or closing.
    /// </summary>
    public static bool CanReact(WindowQueueObject windowObject)
    {
        return windowObject.Window != null && windowObject.Window.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// The head is opened when asked to, when it is not open yet, or when its window is no longer
    /// shown (another entry of the same window closed it).
    /// </summary>
    public static bool NeedOpenWindow(List<WindowQueueObject> queue, bool openFirstWindow)
    {
        if (queue.Count == 0)
        {
            return false;
        }

        return openFirstWindow || !queue[0].isOpen || !queue[0].Window.gameObject.activeSelf;
    }

    public static bool CanOpenWindow(WindowQueueObject windowObject)
    {
        return windowObject.Window != null;
    }

    /// <summary>
    /// Opens the window with its parameters; a window that throws while opening is closed, which
    /// takes it out of the queue.
    /// </summary>
    public static void SafeOpenWindow(WindowQueueObject windowObject)
    {
        windowObject.isOpen = true;
        try
        {
            windowObject.Window.OpenWindow(windowObject.Id, windowObject.ContentParams);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            windowObject.Window.CloseWindow();
        }
    }
}
