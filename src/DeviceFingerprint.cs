/*
 * Returns Unity's unique identifier for the current device.
 */
using UnityEngine;

public static class DeviceFingerprint
{
    public static string GetDeviceId()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }
}
