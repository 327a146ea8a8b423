using System;


namespace BelraLio
{
    [Serializable]
    public class AimDeviceInfo
    {
        public int id;                      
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
}
