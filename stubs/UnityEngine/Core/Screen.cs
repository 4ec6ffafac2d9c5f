// Stand-in for UnityEngine.Screen, SystemInfo, SleepTimeout and Profiling.Profiler: a fixed phone screen and device; the device id is env UNITY_DEVICE_ID if set.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Fixed at 1280 by 720 at 320 dpi unless set; Unity's width, height and dpi are read-only.
    /// </summary>
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 320f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1, SystemSetting = -2;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_DEVICE_ID")) ? "0123456789abcdef0123456789abcdef" : Environment.GetEnvironmentVariable("UNITY_DEVICE_ID");
        public static string deviceModel { get; set; } = "Stand-in Phone";
        public static string operatingSystem { get; set; } = "Android OS 10 / API-29";
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetTotalAllocatedMemoryLong() => GC.GetTotalMemory(false);
    }
}
