/*
 * Captures the app version, operating system and device model once at construction into a string
 * map, which GetDeviceInfo returns as is.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeviceInfo
{
    Dictionary<string, string> deviceInfo;

    public DeviceInfo()
    {
        deviceInfo = new Dictionary<string, string>();

        deviceInfo.Add("appversion", Application.version);
        deviceInfo.Add("osVersion", SystemInfo.operatingSystem);
        deviceInfo.Add("deviceModel", SystemInfo.deviceModel);
    }
    public Dictionary<string, string> GetDeviceInfo()
    {
        return deviceInfo;
    }
}
