/*
 * Holds a reward's material sid, count and chance, settable only through the constructor.
 */
using UnityEngine;

public class ChanceReward {

    public ChanceReward(int sid, int count, int chance)
    {
        Sid = sid;
        Count = count;
        Chance = chance;
    }

    public int Sid { get; private set; }
    public int Count { get; private set; }
    public int Chance { get; private set; }
}
