// Stand-in for the maker's support framework, which can't be had: its settings are registry
// values under one key, HKLM\Software\[Wow6432Node\]MellaDor\SupportFrameworkStandIn.
using Microsoft.Win32;
using HP.SupportFramework.Common.AppProperties;

namespace HP.SupportFramework
{
    /// <summary>
    /// Reads the stand-in's settings; an absent key or value gives the default.
    /// </summary>
    internal static class StandInSettings
    {
        internal static string Get(string name, string defaultValue)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\" + SharedCommon.Set64BitPath() + @"MellaDor\SupportFrameworkStandIn"))
                {
                    object value = key == null ? null : key.GetValue(name);
                    return value == null ? defaultValue : value.ToString();
                }
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
