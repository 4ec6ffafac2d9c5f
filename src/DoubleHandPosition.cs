/*
 * Fills both requirement bubbles from one unit; each bubble chooses its entry through its own
 * secondResource flag.
 */
using UnityEngine;
using LitJson;

public class DoubleHandPosition : MonoBehaviour
{
    private static DoubleHandPosition _instance;

    public DoubleHand first;
    public DoubleHand second;

    public static DoubleHandPosition instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType<DoubleHandPosition>();
            }
            return _instance;
        }
    }

    public void CreatDoubleHand(Unit unit)
    {
        first.CreateHand(unit);
        second.CreateHand(unit);
    }
}
