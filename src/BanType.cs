/*
 * Kinds of ban on a player; NO_BAN is zero, the default value.
 */
using UnityEngine;

public enum BanType
{
    NO_BAN,
    TIME_REWIND_BAN,
    PAYMENTS_CRACK_BAN,
    REPAIR_BAN,
    SAVE_REPAIR
}
