using System;


[Serializable]
public class AimDeviceInfo
{
    public int id;                      
    /// <summary>
    /// The AimDeviceType value of the device; -1 while no type is chosen.
    /// </summary>
    public int type = -1;
    public bool bInitMac;
    public string mac;
    /// <summary>
    /// mac stays null here; resetInitMac leaves it empty, not null.
    /// </summary>
    public AimDeviceInfo(int _id)
    {
        id = _id;
    }

    public void setInitMac(string macTemp)
    {
        // The flag is set even when macTemp is null or empty.
        bInitMac = true;
        mac = macTemp;
    }

    public void resetInitMac()
    {
        bInitMac = false;
        mac = "";
    }
}
