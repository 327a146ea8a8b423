using System;
using System.Collections.Generic;

/// <summary>
/// The aim devices of one user, kept as JSON in PlayerPrefs; an entry's id is its player slot.
/// </summary>
[Serializable]
public class AimDeviceInfos
{
    public List<AimDeviceInfo> arry = new List<AimDeviceInfo>();
}
