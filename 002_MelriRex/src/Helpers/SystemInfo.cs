/*
 * Detects common virtual machines by reading display adapter descriptions from WMI and matching
 * vendor fragments in them. GetDevices collects every Description value of
 * Win32_DisplayConfiguration. Each check then searches that list for a lowercase name.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using Framework;
using static Framework.CadFramework;
using System.Collections.Generic;
using System.Management;

namespace MelriRex.Helpers
{
	public static class SystemInfo
	{
        public static List<string> GetDevices()
        {
            var ret = new List<string>();
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DisplayConfiguration");
                foreach (ManagementObject obj in searcher.Get())
                {
                    foreach (System.Management.PropertyData p in obj.Properties)
                    {
                        if (p.Name == "Description")
                        {
                            ret.Add(p.Value.ToString());
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return ret;
        }

        static public bool IsInVM(string vmName)
        {
            foreach (var s in GetDevices())
            {
                // Only the device text is lowercased, so vmName must be passed in lower case, as
                // the wrappers below do.
                if (s.ToLower().Contains(vmName))
                {
                    return true;
                }
            }
            return false;
        }

        static public bool IsInVMWare()
        {
            return IsInVM("vmware");
        }

        static public bool IsInVirtualBox()
        {
            return IsInVM("virtualbox");
        }

        static public bool IsInParallelsDesktop()
        {
            return IsInVM("parallels");
        }

    }

}
