/*
 * Marks window classes as purchase windows; IsActionWindow defaults to true.
 */
using System;
using GameDataModel;

internal class IAPAttribute : Attribute
{
    public bool IsActionWindow = true;
}
