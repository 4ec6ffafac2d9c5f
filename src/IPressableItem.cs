/*
 * Item that raises a press event and has an IsActive flag its owner can set.
 */
using System;

public interface IPressableItem
{
    event EventHandler OnPressEvent;

    bool IsActive { get; set; }
}
