/*
 * Keeps one ordered queue of popup windows: the head entry is the one shown, and new requests are
 * placed by WindowPriority. Each window type is created once from its prefab under the NGUI UIRoot
 * and then reused. Window.OnCloseWindow is routed to OnWindowClose. That method removes the entry,
 * tells the windows still queued, then opens the next head or, when the queue is empty, restores
 * the full interface. Start must run before any window is queued, because it creates the queue and
 * the lookup tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WindowManager : MonoBehaviour
{
    #region Singleton

    private static WindowManager _instance;

    public static WindowManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<WindowManager>();
            }

            return _instance;
        }
    }

    #endregion
    
    #region Delegates

    public delegate void openFirstWindow(Window wnd);

    public delegate void closeLastWindow();

    public delegate void closeWindow();

    #endregion

    #region Events

    /// <summary>
    /// OnCloseWindow starts as a no-op so it can be raised without a null check. The other two
    /// events are checked for null before use.
    /// </summary>
    public static event openFirstWindow OnOpenFirstWindow;
    public static event closeLastWindow OnCloseLastWindow;
    public static event closeWindow OnCloseWindow = () => { };

    #endregion

    #region Fields

    public WindowManagerHelper helper;

    [SerializeField]
    private List<GameObject> windowsPrefabs;

    /// <summary>
    /// windowsInstances caches the created windows by type, while windows maps each window
    /// component type to its prefab.
    /// </summary>
    public Dictionary<Type, Window> windowsInstances;
    private Dictionary<Type, GameObject> windows;
    /// <summary>
    /// Incremented for every request, so queue ids are unique for the life of this manager.
    /// </summary>
    private int lastWindowId;
    private GameObject root;

    #endregion

    #region Properties

    public List<WindowQueueObject> WindowsQueue { get; private set; }

    #endregion

    #region Methods

    private void Start()
    {
        root = FindObjectOfType<UIRoot>().gameObject;
        WindowsQueue = new List<WindowQueueObject>();
        windowsInstances = new Dictionary<Type, Window>();
        windows = new Dictionary<Type, GameObject>();

        foreach (var window in windowsPrefabs)
        {
            // Prefabs without a Window component are skipped. Two prefabs with the same window
            // type make Add throw.
            var win = window.GetComponent<Window>();
            if (win == null)
            {
                continue;
            }

            var type = win.GetType();
            windows.Add(type, window);
        }

        lastWindowId = 0;
        Window.OnCloseWindow += OnWindowClose;
        // Wiring the last-window event to SetInterfaceFull makes an emptied queue restore the full
        // interface.
        OnCloseLastWindow += SetInterfaceFull;
        helper = new WindowManagerHelper();
    }

    /// <summary>
    /// Compares each subscribed delegate with the given one, so callers can check before adding the
    /// same handler.
    /// </summary>
    public static bool IsEventHandlerRegistered(openFirstWindow searchDel)
    {
        if (OnOpenFirstWindow == null || searchDel == null)
        {
            return false;
        }
        return OnOpenFirstWindow
            .GetInvocationList()
            .OfType<openFirstWindow>()
            .Any(curDelegate => curDelegate == searchDel);
    }

    public void AddWindowToQueue<WindowType>(WindowPriority priority = WindowPriority.Normal, Hashtable contentParams = null) where WindowType : Window
    {
        var openFirstWindow = false;
        // Getting the window creates its instance if needed, and the request is dropped if the
        // controller rejects that window.
        var window = GetWindow<WindowType>();
        if (!WindowErrorsController.IsWindowCorrect(window))
        {
            return;
        }

        // The count is taken before the new entry is added, so it describes the queue as it was.
        var windowsCount = WindowsQueue.Count;
        var windowObject = new WindowQueueObject(lastWindowId, typeof(WindowType), priority, window, contentParams);
        lastWindowId++;
        WindowsQueue = WindowErrorsController.CheckWindowsQueue(WindowsQueue);
        // On an empty queue the request becomes the head and is flagged to open, and first-window
        // subscribers are told.
        if (windowsCount == 0)
        {
            WindowsQueue.Add(windowObject);
            openFirstWindow = true;
            if (OnOpenFirstWindow != null)
            {
                OnOpenFirstWindow(window);
            }
        }
        else
        {
            switch (priority)
            {
                case WindowPriority.EndOfQueue:
                    WindowsQueue.Add(windowObject);
                    break;
                case WindowPriority.Low:
                    // Low scans from index 1, so it never takes the head's place. It goes before
                    // the first entry with a lower priority value, or else at the end. Example:
                    // adding a Low to [High, Low] finds index 1 equal and appends, so equal
                    // priorities keep their request order.
                    if (windowsCount > 1)
                    {
                        for (var i = 1; i < windowsCount; i++)
                        {
                            if (priority > WindowsQueue[i].Priority)
                            {
                                WindowsQueue.Insert(i, windowObject);
                                break;
                            }

                            if (i + 1 == windowsCount)
                            {
                                WindowsQueue.Add(windowObject);
                                break;
                            }
                        }
                    }
                    else
                    {
                        WindowsQueue.Add(windowObject);
                    }

                    break;
                case WindowPriority.Normal:
                case WindowPriority.High:
                    // Normal and High scan from index 0 and can land before the head. The open
                    // flag stays false here, so NeedOpenWindow alone decides whether to open.
                    for (var i = 0; i < windowsCount; i++)
                    {
                        if (priority > WindowsQueue[i].Priority)
                        {
                            WindowsQueue.Insert(i, windowObject);
                            break;
                        }

                        if (i + 1 == windowsCount)
                        {
                            WindowsQueue.Add(windowObject);
                            break;
                        }
                    }

                    break;
                case WindowPriority.OverOtherWindows:
                    // Always takes the head position and asks for it to be opened at once.
                    WindowsQueue.Insert(0, windowObject);
                    openFirstWindow = true;
                    break;
            }
        }

        if (windowsCount > 0)
        {
            // The queue is copied before the loop, so a reaction that changes the queue does not
            // break the enumeration.
            foreach (var wo in WindowsQueue.ToList().Where(WindowErrorsController.CanReact))
            {
                wo.Window.ReactOnOtherWindowOpend(window);
            }
        }

        if (WindowErrorsController.NeedOpenWindow(WindowsQueue, openFirstWindow))
        {
            OpenWindowFromQueue();
        }
    }

    private void OpenWindowFromQueue()
    {
        // Only the head entry is ever opened. Its depth offset grows with queue length; for
        // example, 3 queued windows give 30.
        var window = WindowsQueue.First();
        if (WindowErrorsController.CanOpenWindow(window))
        {
            InterfaceManager.instance.SwitchInterface(window.Window.InterfaceState);
            window.Window.SetDepthModificator(WindowsQueue.Count * 10);
            WindowErrorsController.SafeOpenWindow(window);
        }
        else
        {
            // A head that cannot open is removed, and that removal goes on to try the next head.
            RemoveWindowFromQueue(window.Id);
        }
    }

    /// <summary>
    /// Removes only the first entry with this id, and an unknown id does nothing. After a removal
    /// the remaining windows are told, then one outcome follows: the last-window event when the
    /// queue is empty, opening the new head, or switching the interface to the head's state.
    /// </summary>
    public void RemoveWindowFromQueue(int id)
    {
        for (var i = 0; i < WindowsQueue.Count; i++)
        {
            if (WindowsQueue[i].Id != id)
            {
                continue;
            }
            WindowsQueue.RemoveAt(i);
            OnCloseWindow();
            if (WindowsQueue.Count > 0)
            {
                foreach (var wo in WindowsQueue.ToList().Where(WindowErrorsController.CanReact))
                {
                    wo.Window.ReactOnOtherWindowClosed();
                }
            }


            if (WindowsQueue.Count <= 0)
            {
                if (OnCloseLastWindow != null)
                {
                    OnCloseLastWindow();
                }
            }
            else if (WindowErrorsController.NeedOpenWindow(WindowsQueue, false))
            {
                OpenWindowFromQueue();
            }
            else
            {
                InterfaceManager.instance.SwitchInterface(WindowsQueue.First().Window.interfaceState);
            }

            break;
        }
    }

    public void RemoveWindowFromQueue<WindowType>(bool allFoundWindows = false) where WindowType : Window
    {
        // The matches are copied first because each removal changes WindowsQueue. Without
        // allFoundWindows, only the first match is removed.
        foreach (var w in WindowsQueue.Where(window => window.Type == typeof(WindowType)).ToList())
        {
            RemoveWindowFromQueue(w.Id);
            if (!allFoundWindows)
            {
                return;
            }
        }
    }

    public void ClearQueue()
    {
        var count = WindowsQueue.Count;
        // Walks from the back, and the bounds check covers a close that takes more than one entry
        // out of the queue.
        for (var index = count - 1; index >= 0; index--)
        {
            if (WindowsQueue.Count > index)
            {
                WindowsQueue[index].Window.CloseWindow(false);
            }
        }

        // The last-window event fires here only if the closes left the queue empty.
        if (WindowsQueue.Count > 0)
        {
            return;
        }

        if (OnCloseLastWindow != null)
        {
            OnCloseLastWindow();
        }
    }

    public void CloseActionWindows()
    {
        // Walks backwards so closed entries do not shift ones still to visit. Only window classes
        // marked with IAPAttribute whose IsActionWindow is true are closed.
        for (int i = WindowsQueue.Count - 1; i >= 0; i--)
        {
            var type = WindowsQueue[i].Window.GetType();
            if (!Attribute.IsDefined(type, typeof(IAPAttribute)))
            {
                continue;
            }

            var iap = Attribute.GetCustomAttribute(type, typeof(IAPAttribute)) as IAPAttribute;
            if (iap != null && iap.IsActionWindow)
            {
                WindowsQueue[i].Window.CloseWindow(false);
            }
        }
    }

    public void OnWindowClose(Window wnd, bool CascadeClose = false)
    {
        if (!CascadeClose)
        {
            RemoveWindowFromQueue(wnd.WindowId);
        }
        else
        {
            // WindowPriority.Count marks that the closed window has not been reached yet. After it
            // is removed, the entries that follow it with the same priority are closed, and the
            // walk stops at the first different priority. Example: closing B in cascade on [A
            // High, B Normal, C Normal, D Low] removes B, closes C and stops at D, leaving A
            // alone.
            var firstWindowPriority = WindowPriority.Count;
            var windows = WindowsQueue.ToList();
            foreach (var w in windows)
            {
                if (firstWindowPriority < WindowPriority.Count)
                {
                    if (w.Priority == firstWindowPriority)
                    {
                        w.Window.CloseWindow(false);
                    }
                    else
                    {
                        break;
                    }
                }

                if (w.Id == wnd.WindowId)
                {
                    firstWindowPriority = w.Priority;
                    RemoveWindowFromQueue(wnd.WindowId);
                }
            }
        }
    }

    public WindowType GetWindow<WindowType>() where WindowType : Window
    {
        // Returns the cached instance when one exists. Otherwise it creates the prefab under
        // UIRoot and caches it, or returns null when no prefab is registered for the type.
        Window instance;
        if (windowsInstances.TryGetValue(typeof(WindowType), out instance))
        {
            return instance as WindowType;
        }
            

        GameObject prefab;
        windows.TryGetValue(typeof(WindowType), out prefab);
        
        
        if (!WindowErrorsController.IsPrefabNotNull(prefab))
        {
            return null;
        }
            
        

        var go = NGUITools.AddChild(root, prefab);
        instance = WindowErrorsController.GetScript(go);
        windowsInstances.Add(typeof(WindowType), instance);
        return instance as WindowType;
    }

    public bool IsWindowOpen<WindowType>() where WindowType : Window
    {
        Window wnd;

        // True only when the instance exists and is active in the hierarchy; whether it is queued
        // is not checked.
        return windowsInstances.TryGetValue(typeof(WindowType), out wnd) && wnd.gameObject.activeInHierarchy;
    }

    public bool IsWindowInQueue<WindowType>() where WindowType : Window
    {
        return WindowsQueue.Any(window => window.Type == typeof(WindowType));
    }

    public bool IsQueueEmpty()
    {
        return WindowsQueue.Count <= 0;
    }

    /// <summary>
    /// Does nothing in replace mode or in the tutorial world state, leaving the interface as it is.
    /// </summary>
    private void SetInterfaceFull()
    {
        if (MainCameraController.instance.replaceMode)
        {
            return;
        }

        if (WorldManager.instance.worldState == WorldState.TUTORIAL)
        {
            return;
        }

        InterfaceManager.instance.SwitchInterface(InterfaceState.Full);
    }

    private void OnDestroy()
    {
        // The static close event outlives this object, so it is reset to a no-op, dropping the
        // handlers added to it.
        OnCloseWindow = () => { };
        Window.OnCloseWindow -= OnWindowClose;
        OnCloseLastWindow -= SetInterfaceFull;
    }

    [ContextMenu("Update Windows List")]
    public void GetAllWindowsPrefabs()
    {

    }

    #endregion
}

/// <summary>
/// One queued request: its id and window type are fixed at construction, while Priority can still
/// be changed. The id-only constructor leaves the type, window and parameters unset.
/// </summary>
public class WindowQueueObject
{
    #region Fields

    public bool isOpen;

    private readonly int id;
    private readonly Type type;

    #endregion

    #region Constructors

    public WindowQueueObject(int id)
    {
        this.id = id;
    }

    public WindowQueueObject(int id, Type type, WindowPriority priority, Window window, Hashtable contentParams)
    {
        this.id = id;
        this.type = type;
        Priority = priority;
        Window = window;
        ContentParams = contentParams;
    }

    #endregion

    #region Properties

    public int Id
    {
        get { return id; }
    }

    public Type Type
    {
        get { return type; }
    }

    public WindowPriority Priority { get; set; }

    public Window Window { get; private set; }

    public Hashtable ContentParams { get; private set; }

    #endregion
}
