// Stand-in for the maker's support framework, which can't be had: the machine's and the
// framework's properties, read from the system and from the stand-in's registry settings.
using System;
using System.Diagnostics;
using System.Management;

namespace HP.SupportFramework.Common.AppProperties
{
    public static class SharedCommon
    {
        public static bool Is64BitSystem
        {
            get
            {
                return Environment.Is64BitOperatingSystem;
            }
        }

        /// <summary>
        /// The registry folder that 32-bit programs' keys live under on a 64-bit system.
        /// </summary>
        public static string Set64BitPath()
        {
            return Is64BitSystem ? "Wow6432Node\\" : "";
        }

        /// <summary>
        /// Opens the address set for the name (setting of that name) with the default handler.
        /// </summary>
        public static void LaunchRedirector(string name)
        {
            Process.Start(StandInSettings.Get(name, "https://feedback.example/redirect/" + name));
        }

        public static MappedLocale GetDeviceServiceMappedLocale()
        {
            return new MappedLocale(SupportAssistantCommon.UILanguage.Split('-')[0]);
        }
    }

    public class MappedLocale
    {
        public MappedLocale(string languageCode)
        {
            LanguageCode = languageCode;
        }

        public string LanguageCode { get; private set; }
    }

    public static class SupportAssistantCommon
    {
        /// <summary>
        /// True when the computer's manufacturer is HP; false where it can't be read.
        /// </summary>
        public static bool IsHPMachine
        {
            get
            {
                try
                {
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select Manufacturer from Win32_ComputerSystem"))
                    {
                        foreach (ManagementObject system in searcher.Get())
                        {
                            string manufacturer = Convert.ToString(system["Manufacturer"]);
                            if (manufacturer.StartsWith("HP", StringComparison.OrdinalIgnoreCase) || manufacturer.StartsWith("Hewlett-Packard", StringComparison.OrdinalIgnoreCase))
                            {
                                return true;
                            }
                        }
                    }
                }
                catch
                {
                }
                return false;
            }
        }

        public static string HPSFCountry
        {
            get
            {
                return StandInSettings.Get("HPSFCountry", "US");
            }
        }

        public static string ApplicationVersion
        {
            get
            {
                return StandInSettings.Get("ApplicationVersion", "1.0.0.0");
            }
        }

        /// <summary>
        /// The framework's folder, ending in a backslash; by default the program's own folder.
        /// </summary>
        public static string FrameworkPath
        {
            get
            {
                string path = StandInSettings.Get("FrameworkPath", AppDomain.CurrentDomain.BaseDirectory);
                return path.EndsWith("\\") ? path : path + "\\";
            }
        }

        public static string UILanguage
        {
            get
            {
                return StandInSettings.Get("UILanguage", "en-US");
            }
        }
    }
}
