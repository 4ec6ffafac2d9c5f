/*
 * Port lifecycle, from Locked through waiting, then sent and returned.
 */
using UnityEngine;

public enum PortState
{
    Locked,
    WaitBuyShip,
    WaitReady,
    Sended,
    Returned
}
