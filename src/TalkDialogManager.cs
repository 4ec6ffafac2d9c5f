/*
 * Shows at most one speech bubble per UnitDialogBox, parented to the tutorial window and keyed by
 * the dialog's hash code. ShowDialog wraps the text and hands the dialog two callbacks. Position
 * moves the bubble from a world point into UI space. Release destroys the bubble and frees its
 * key, so the same dialog can be shown again. Instance is set in Awake, so calls made before Awake
 * find no manager.
 */
using System.Collections.Generic;
using UnityEngine;

public class TalkDialogManager : MonoBehaviour
{
    public static TalkDialogManager Instance { get; private set; }

    private readonly Dictionary<int, GameObject> table = new Dictionary<int, GameObject>();

    private void Awake()
    {
        Instance = this;
    }

    public void ShowDialog(string message, UnitDialogBox dialog)
    {
        // A dialog already showing is ignored, so repeat calls do not stack bubbles.
        if (table.ContainsKey(dialog.GetHashCode()))
        {
            return;
        }

        var wnd = WindowManager.instance.GetWindow<TutorialWindow>();
        var instance = NGUITools.AddChild(wnd.gameObject, dialog.DialogPrefab);

        table.Add(dialog.GetHashCode(), instance);

        // The dialog calls these later to move or remove its bubble.
        dialog.released = release;
        dialog.position = position;

        var messageChars = message.ToCharArray();

        var limit = 18;
        var lastSpaceIndex = 0;
        var count = 0;

        // On every 18th iteration, the last space seen since the previous break becomes a newline,
        // and scanning resumes just after it. Count is never reset, so rescanned characters are
        // counted again. A stretch with no space gets no break until the next multiple of 18.
        for (var i = 0; i < messageChars.Length; i++)
        {
            if (messageChars[i] == ' ')
            {
                lastSpaceIndex =  i;
            }

            if (count % limit == 0 && lastSpaceIndex > 0)
            {
                message = message.Remove(lastSpaceIndex, 1);
                message = message.Insert(lastSpaceIndex, "\n");
                i = lastSpaceIndex;
                lastSpaceIndex = 0;
            }
            
            count++;
        }

        dialog.Initialize(instance, message);
    }

    private void position(UnitDialogBox dialog, Vector3 pos)
    {
        var hashCode = dialog.GetHashCode();

        if (!table.ContainsKey(hashCode))
        {
            return;
        }

        // Maps the world point through the main camera's viewport onto the NGUI camera, so the
        // bubble follows the unit on screen.
        var actualPoint = Camera.main.WorldToViewportPoint(pos);
        var newPos = UICamera.mainCamera.ViewportToWorldPoint(actualPoint);
        table[hashCode].transform.position = newPos;
    }

    private void release(UnitDialogBox dialog)
    {
        var hashCode = dialog.GetHashCode();

        if (!table.ContainsKey(hashCode))
        {
            return;
        }

        var en = table[hashCode];
        // The key is removed before the object is destroyed, so later position calls return early.
        table.Remove(hashCode);
        Destroy(en.gameObject);
    }
}
