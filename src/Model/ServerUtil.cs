/*
 * Builds and caches the feedback server's base URL, and reads string values from the registry. On
 * first use, CFBaseURL gets the server name through GetValueAsString, falls back to a fixed host
 * if that read is empty, and stores the result in serverLocation so later calls skip the registry.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Security.Cryptography;
using HP.SupportFramework.Common.AppProperties;

namespace BririDex.Model
{
    public static class ServerUtil
    {
        /// <summary>
        /// Cached base URL. Null or empty means it has not been built yet; nothing here ever clears
        /// it.
        /// </summary>
        internal static String serverLocation;

        // the baseURL for the current environment
        internal static String CFBaseURL
        {
            // if the baseURL is not empty return it
            // otherwise, reassign it
            get
            {
                if (!String.IsNullOrEmpty(serverLocation))
                {
                    return serverLocation;
                }


                // Get URL from where CPSS was downloaded
                String serverName = ServerUtil.GetValueAsString(@"Software\" + SharedCommon.Set64BitPath() + @"MellaDor\CPSS8", "ServerNameUI");

                //Use the default server when above URL is not available
                if (string.IsNullOrEmpty(serverName))
                {
                    serverName = "feedbackserver.example";
                }


                serverLocation = @"https://" + serverName + @"/CustomerFeedback/";

                return serverLocation;
            }
        }

        // does not create, just assumes that it exists and opens it
        internal static string GetValueAsString(string regPath, string regName, bool currentUser = false, object defaultValue = null)
        {
            RegistryKey key = null;
            try
            {
                if (currentUser)
                {
                    key = Registry.CurrentUser.OpenSubKey(regPath);
                }

                else
                {
                    key = Registry.LocalMachine.OpenSubKey(regPath);
                }

                if (key != null)
                {
                    if (defaultValue == null)
                    {
                        // A missing value yields an empty string. A non-string value makes the
                        // cast throw, and the catch below swallows it.
                        return (string)key.GetValue(regName, string.Empty);
                    }

                    else
                    {
                        return (string)key.GetValue(regName, defaultValue);
                    }

                }
            }

            catch (Exception)
            {
            }

            finally
            {
                if (key != null)
                {
                    key.Close();
                }
            }

            // Reached when the key is absent or any read or cast failed: returns the default's
            // text, else an empty string.
            if (defaultValue != null)
            {
                return defaultValue.ToString();
            }

            return string.Empty;
        }        

    }
}
