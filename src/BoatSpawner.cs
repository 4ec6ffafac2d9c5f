using System.Collections.Generic;

using CustomLogger;

using UnityEngine;

/// <summary>
/// Прикреплять корабль к указанной точке
/// </summary>
public class BoatSpawner : MonoBehaviour
{
    #region Data

    [SerializeField] private List<Vector2> boatPosition;

    #endregion

    #region Methods

    /// <summary>
    /// Прикрепить корабль в соотвествии с его номером
    /// </summary>
    /// <param name="boat"></param>
    /// <param name="boatNumber"></param>
    public void AttachBoat(GameObject boat, int boatNumber)
    {
        boat.transform.parent = gameObject.transform;
        if (boatPosition.Count > boatNumber)
        {
            boat.transform.localPosition = boatPosition[boatNumber];
        }
        else
        {
            boat.transform.localPosition = Vector3.zero;
            DebugLogger.Log(this, "В списке позиций кораблей нету элемента с номером " + boatNumber);
        }
    }

    #endregion
}
