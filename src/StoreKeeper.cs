/*
 * Moves a unit into stock by adding one of its sid, then deleting it.
 */
using UnityEngine;

public class StoreKeeper
{
    public static void PutInStock(Unit unit)
    {
        Stock.instance.Add(int.Parse(unit.sid), 1);
        unit.GetComponent<Replace>().DeleteUnit();
    }
}
