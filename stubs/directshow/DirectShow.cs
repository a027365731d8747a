/*
 * Stand-in for DirectShow's filter enumeration, which this machine does not have. It lists the
 * friendly names of the filters registered under a category the way Windows keeps them, in the
 * registry at HKEY_LOCAL_MACHINE\SOFTWARE\Classes\CLSID\{category}\Instance\{filter}\FriendlyName;
 * under Mono that registry is the one in /etc/mono/registry.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace hdhomerun
{
    public static class DirectShow
    {
        public const string KSCATEGORY_BDA_NETWORK_TUNER = "{71985F48-1CA1-11D3-9CC8-00C04F7971E0}";

        public static List<string> FilterNames(string Category)
        {
            List<string> names = new List<string>();
            using (RegistryKey instances = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Classes\\CLSID\\" + Category + "\\Instance"))
            {
                if (instances == null)
                {
                    return names;
                }
                foreach (string filter in instances.GetSubKeyNames())
                {
                    using (RegistryKey key = instances.OpenSubKey(filter))
                    {
                        if (key.GetValue("FriendlyName") is string name)
                        {
                            names.Add(name);
                        }
                    }
                }
            }
            return names;
        }
    }
}
