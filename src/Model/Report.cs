/*
 * Builds a feedback report as a URL query string from app state, machine data and text read from
 * other programs' windows, then sends it. PostIISLog gathers the values through static properties:
 * CFVersion, UUID and OSVersion read file version info, the registry and WMI. ProductNumber and
 * ProductLineCode first try UI Automation reads of other windows, then fall back to WMI or the
 * registry. PingWebServer passes the query to a separately loaded report module when its signature
 * check passes and the call succeeds; otherwise OnlineReport sends it as an HTTP GET. Static flags
 * set by callers shape the query, and once AlreadySended is true, later PostIISLog calls return
 * without sending.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Diagnostics;
using System.Management;
using System.Windows;
using System.Windows.Automation;
using System.Security.Principal;
using System.Resources;
using Microsoft.Win32;
using System.Reflection;
using System.IO;

using HP.SupportFramework.Common.AppProperties;
using HP.SupportFramework.Common.Utilities;
using HP.SupportFramework.Common.Security;
using System.Net;
using System.Web;


namespace BririDex.Model
{
    /// <summary>
    /// Static holder for the report's state plus the logic that assembles and sends it; every
    /// member is static, so all callers share one set of flags per process.
    /// </summary>
    class Report
    {
        public static bool IsPromptedFeedback
        {
            get;
            set;
        }
        public static bool NeedToSendReport
        {
            get;
            set;
        }
        /// <summary>
        /// PostIISLog cuts this to its first 200 characters and writes the shorter text back here
        /// before URL-encoding it into the ErrorText parameter.
        /// </summary>
        public static string ExceptionText
        {
            get;
            set;
        }
        /// <summary>
        /// Sent as Result=1 when true and Result=0 otherwise.
        /// </summary>
        public static bool SubmitClicked
        {
            get;
            set;
        }

        /// <summary>
        /// Appended to the query exactly as stored, with no encoding or separator added, so it has
        /// to bring its own leading '&amp;' and already-encoded values.
        /// </summary>
        public static string DynamicQuery
        {
            get;
            set;
        }

        /// <summary>
        /// Guard that makes PostIISLog send at most once while the flag stays true; PostIISLog sets
        /// it before doing any work, so a failed attempt is not retried.
        /// </summary>
        public static bool AlreadySended
        {
            get;
            set;
        }

        /// <summary>
        /// Any value other than "default" makes the report carry Auto=1 instead of Auto=0.
        /// </summary>
        private static string _template = "default";
        public static string Template
        {
            get
            {
                return _template;
            }
            set
            {
                _template = value;
            }
        }

        /// <summary>
        /// Start a new thread to avoid blocking the main thread.
        /// </summary>
        internal static void PostIISLogAsyn()
        {
            // The thread is not marked as background, so a pending report keeps the process alive
            // until PostIISLog finishes, which can take up to the 10-second HTTP timeout.
            Thread thrSendLog = new Thread(PostIISLog);
            thrSendLog.Start();
        }

        internal static void PostIISLog()
        {
            try
            {
                // Checked and set before anything that can throw, so even an exception later in
                // this method leaves the report marked as sent.
                if (AlreadySended) return;

                AlreadySended = true;

                int maxLength = 200;
                if (!string.IsNullOrEmpty(ExceptionText) && ExceptionText.Length > maxLength)
                {
                    ExceptionText = ExceptionText.Substring(0, maxLength);
                }

                //Get the SP and revision
                string psp = ((App)Application.Current).saveData.ContextId_newSourcePoint;
                // These values come from the running App instance's saved data, so this method
                // relies on Application.Current being the App type.
                string lrv = ((App)Application.Current).saveData.ContextRevision_newContext;

                //Get the NAV
                string nav = ((App)Application.Current).saveData.Nav;

                // The source point is split on underscores: "App_2" gives App=App and Ver=2, while
                // a value with no underscore gives App=<whole value> and an empty Ver.
                string[] pspParts = psp.Split('_');
                string ver = pspParts.Length > 1 ? pspParts[1] : "";


                string hppc = SupportAssistantCommon.IsHPMachine ? "1" : "0";

                string result = SubmitClicked ? "1" : "0";

                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("Nav value: " + nav);

                // Nav is added only when present, so an empty value leaves the parameter out
                // instead of sending "Nav=".
                string navPara = string.Empty;
                if (!string.IsNullOrEmpty(nav))
                {
                    navPara = "&Nav=" + HttpUtility.UrlEncode(nav);
                }

                // The string starts with "?" because OnlineReport appends it directly to the
                // server address. Only Nav, Pn, Pl, Uuid and ErrorText are URL-encoded; the other
                // values are inserted as they are.
                string url =
                    "?App=" + pspParts[0] +
                    "&Ver=" + ver +
                    "&CFVer=" + CFVersion +
                    "&Lp=" + lrv +
                    "&Hppc=" + hppc +
                    navPara +
                    "&Cc=" + SupportAssistantCommon.HPSFCountry +
                    "&Lc=" + SharedCommon.GetDeviceServiceMappedLocale().LanguageCode + 
                    "&SpecVer=" + CFNPSSpecs.SpecVer +
                    "&Hpsa=" + SupportAssistantCommon.ApplicationVersion +
                    "&Pn=" + HttpUtility.UrlEncode(ProductNumber) +
                    "&Pl=" + HttpUtility.UrlEncode(ProductLineCode) +
                    "&Uuid=" + HttpUtility.UrlEncode(UUID) +
                    "&OS=" + OSVersion +
                    "&Template=" + Template +
                    "&Result=" + result +
                    "&Auto=" + (Template == "default" ? "0" : "1") +
                    "&Send=1"// Only to mark the old NPS response.
                    ;

                if (!string.IsNullOrEmpty(DynamicQuery))
                {
                    url += DynamicQuery;
                }

                if (!string.IsNullOrEmpty(ExceptionText))
                {
                    url += "&ErrorText=" + HttpUtility.UrlEncode(ExceptionText);
                }

                // Every property read above runs synchronously on this thread before sending,
                // including WMI queries and UI Automation searches.
                PingWebServer(url);
            }
            catch (Exception ex)
            {
                // All failures are swallowed and at most logged in debug mode; AlreadySended stays
                // true, so no report goes out for this run.
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("Exeception in PostIISLog: " + ex.ToString());
            }
        }

        /// <summary>
        /// Get the CF version number.
        /// </summary>
        public static string CFVersion
        {
            // Reports the file version of the process's entry assembly, not of this class's
            // assembly; any failure, such as GetEntryAssembly returning null, yields an empty
            // string.
            get
            {
                try
                {
                    string path = Assembly.GetEntryAssembly().Location;

                    return FileVersionInfo.GetVersionInfo(path).FileVersion;
                }
                catch
                {
                    //Swallow the exception
                    return "";
                }
            }
        }

        /// <summary>
        /// Get device UUID
        /// </summary>
        public static string UUID
        {
            get
            {
                string uuid = "";

                try
                {
                    // The key path is "SOFTWARE\" plus whatever prefix Set64BitPath returns,
                    // followed by the vendor subkey.
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\" +
                        SharedCommon.Set64BitPath() + @"MellaDor\System Properties"))
                    {
                        if (key != null)
                        {
                            // A missing UUID value gives the default empty string; a value that is
                            // not a string makes the cast throw, and the catch below turns that
                            // into an empty result as well.
                            return (string)key.GetValue("UUID", "");
                        }
                        else
                        {
                            return string.Empty;
                        }
                    }
                }
                catch
                {
                    //swallow the exception.
                }

                return uuid;
            }
        }

        /// <summary>
        /// Get the OS version.
        /// 
        /// Return "err" if cannot get OS version.
        /// 
        /// </summary>
        internal static string OSVersion
        {
            get
            {
                // Created outside the try so the finally block can always dispose it, including
                // when the query fails and "err" is returned.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(new ObjectQuery("SELECT * FROM Win32_OperatingSystem"));
                try
                {

                    string osVerSKU = "";
                    string osVerArchi = "";
                    string versionTmp = "";

                    // If WMI returns several rows, the last one's values are kept.
                    foreach (ManagementObject rc in searcher.Get())
                    {
                        osVerSKU = rc["OperatingSystemSKU"].ToString() + ".";
                        osVerArchi = rc["OSArchitecture"].ToString();
                        versionTmp = rc["Version"].ToString();
                    }


                    // Fallback numbers from the runtime, used only when the WMI Version string
                    // cannot be split and parsed.
                    int majorVer = Environment.OSVersion.Version.Major;
                    int minorVer = Environment.OSVersion.Version.Minor;

                    try
                    {
                        // For example, "10.0.19045" splits into "10", "0", "19045", giving major
                        // 10 and minor 0; a missing or non-numeric part leaves the runtime values
                        // in place.
                        string[] splitVer = versionTmp.Split(new char[] { '.' });
                        majorVer = Convert.ToInt32(splitVer[0]);
                        minorVer = Convert.ToInt32(splitVer[1]);
                    }
                    catch (Exception)
                    {

                    }

                    string osVer = majorVer.ToString() + "." + minorVer.ToString() + "." + osVerSKU;

                    if (osVerArchi != null && osVerArchi.Length > 2)
                    {
                        osVerArchi = osVerArchi.Substring(0, 2);
                    }

                    return osVer + osVerArchi;
                }
                catch
                {
                    return "err";
                }
                finally
                {
                    searcher.Dispose();
                }
            }
        }

        /// <summary>
        /// Return the current PN.
        /// </summary>
        internal static string ProductNumber
        {
            // Tries the program named by the source-point prefix first, then WMI. Any '#' suffix
            // is removed in every path, so "ABC12AA#XYZ" becomes "ABC12AA".
            get
            {
                string pnNumber = "";

                // Check if PN exist for HPWC and HPSF
                string ReportContext = ((App)Application.Current).saveData.ContextId_newSourcePoint;

                //For HPSF
                if (ReportContext.StartsWith("HPSF"))
                {
                    // The value read from the other program's window wins when it is not empty; an
                    // empty read falls through to the WMI lookup below.
                    pnNumber = GetPnForCurrentDevice();

                    if (!string.IsNullOrEmpty(pnNumber))
                    {
                        if (pnNumber.Contains("#"))
                        {
                            pnNumber = pnNumber.Substring(0, pnNumber.IndexOf('#'));
                        }

                        return pnNumber;
                    }
                }
                else if (ReportContext.StartsWith("HPWarrantyChecker")) //For HPWC
                {
                    // Same as the branch above, but the number comes from the window named in
                    // GetPnInHPWC.
                    pnNumber = GetPnInHPWC();

                    if (!string.IsNullOrEmpty(pnNumber))
                    {
                        if (pnNumber.Contains("#"))
                        {
                            pnNumber = pnNumber.Substring(0, pnNumber.IndexOf('#'));
                        }

                        return pnNumber;
                    }

                }


                //2nd chance: For checking PN when HPSF or HPWC didn't pop up.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_ComputerSystemProduct");

                try
                {
                    //'SKUNumber' is the PN number.
                    foreach (ManagementObject rc in searcher.Get())
                    {
                        // When several rows come back, the last non-empty SKUNumber, or the
                        // fallback value for an empty one, ends up in pnNumber.
                        if (rc["SKUNumber"] != null && !string.IsNullOrEmpty(rc["SKUNumber"].ToString()))
                        {
                            pnNumber = rc["SKUNumber"].ToString();
                        }
                        else
                        {
                            //Go to another way for get pn.
                            ManagementObjectSearcher searcherOlder_WMI = new ManagementObjectSearcher(@"root\wmi", "Select * from MS_SystemInformation");
                            // Older systems expose the number as SystemSKU in the root\wmi
                            // namespace; a null SystemSKU throws here, and the outer catch then
                            // returns whatever pnNumber held.
                            foreach (ManagementObject rcOlder_WMI in searcherOlder_WMI.Get())
                            {
                                pnNumber = rcOlder_WMI["SystemSKU"].ToString();
                            }

                            searcherOlder_WMI.Dispose();
                        }
                    }

                    if (pnNumber.Contains("#"))
                    {
                        pnNumber = pnNumber.Substring(0, pnNumber.IndexOf('#'));
                    }

                }
                catch
                {
                    //Swallow the exception.
                }
                finally
                {
                    searcher.Dispose();
                }

                return pnNumber;
            }
        }

        /// <summary>
        /// Returns the value stored for the device's serial number, or a short code taken from a
        /// general registry value. "^^" marks an unknown or unreadable code, and an empty string
        /// means the machine is not supported.
        /// </summary>
        internal static string ProductLineCode
        {
            get
            {
                string pl = string.Empty;

                try
                {
                    //For HPSF
                    if (((App)Application.Current).saveData.ContextId_newSourcePoint.StartsWith("HPSF"))
                    {
                        // The serial number is read from the other program's window and then used
                        // as the name of a registry subkey under the Devices key.
                        string sn = GetSnForCurrentDevice();

                        if (!string.IsNullOrEmpty(sn))
                        {
                            string regPath = "Software\\" + SharedCommon.Set64BitPath() + "MellaDor\\HPActiveSupport\\Devices\\" + sn;

                            pl = ServerUtil.GetValueAsString(regPath, "ProductLineCode", false);
                        }
                    }
                    //For other app like HPWC or HPSA
                    if (string.IsNullOrEmpty(pl))
                    {
                        //If current device is not a supported machine, just pass
                        if (!SupportAssistantCommon.IsHPMachine)
                            return string.Empty;

                        string keyPl = "Software\\" + SharedCommon.Set64BitPath() + "MellaDor\\HPActiveSupport";
                        pl = ServerUtil.GetValueAsString(keyPl, "ProductLine", false);

                        // Requires the first 11 characters to be letters, digits or underscores;
                        // longer values still match because the pattern is anchored only at the
                        // start.
                        Regex regex = new Regex(@"^[a-zA-Z0-9_]{11}");
                        // Checked before the pattern, so any casing of "touchsmart" maps to "TS"
                        // even though it is only 10 characters long.
                        if (pl.ToLowerInvariant() == "touchsmart")
                        {
                            pl = "TS";
                        }
                        else if (string.IsNullOrEmpty(pl) || !regex.IsMatch(pl))
                        {
                            pl = "^^";
                        }
                        else if (pl.Length >= 11)
                        {
                            // Takes the 10th and 11th characters, so "ABCDEFGHIJK" gives "JK". A
                            // pattern match guarantees at least 11 characters, so this branch runs
                            // whenever the one above does not.
                            pl = pl.Substring(9, 2);
                        }
                    }
                }
                catch
                {
                    //Swallow the exception
                    pl = "^^";
                }

                return pl;
            }
        }

        /// <summary>
        /// Get Sn for current device.
        /// 
        /// </summary>
        /// <returns></returns>
        private static string GetSnForCurrentDevice()
        {
            try
            {
                // If no top-level window has the expected automation id, the first FindFirst
                // returns null and the chained call throws; the catch turns that into an empty
                // result.
                AutomationElement ac = AutomationElement.RootElement.FindFirst(TreeScope.Children,
                    new PropertyCondition(AutomationElement.AutomationIdProperty, "HPSAWindow"))
                    .FindFirst(TreeScope.Subtree, new PropertyCondition(AutomationElement.AutomationIdProperty, "SerialNumberValue"));

                if (ac != null)
                {
                    string sn = (string)ac.GetCurrentPropertyValue(AutomationElement.HelpTextProperty);
                    // The help text is expected to hold "[" followed by one extra character, then
                    // the value, ending at the next space. Any other shape yields empty.
                    int beginIndex = sn.IndexOf("[");
                    if (beginIndex < 0) return string.Empty;
                    // The end search starts two characters past '[', so "[ XYZ99 rest" gives
                    // "XYZ99". With no space after it, endIndex is -1, Substring throws, and the
                    // catch returns empty.
                    int endIndex = sn.IndexOf(" ", beginIndex + 2);
                    return sn.Substring(beginIndex + 2, endIndex - beginIndex - 2);
                }
            }
            catch
            {

            }

            return string.Empty;
        }

        /// <summary>
        /// Get PN for current device.
        /// 
        /// </summary>
        /// <returns></returns>
        private static string GetPnForCurrentDevice()
        {
            try
            {
                AutomationElement ac = AutomationElement.RootElement.FindFirst(TreeScope.Children,
                    new PropertyCondition(AutomationElement.AutomationIdProperty, "HPSAWindow"))
                    .FindFirst(TreeScope.Subtree, new PropertyCondition(AutomationElement.AutomationIdProperty, "ProductNumberValue"));

                if (ac != null)
                {
                    string pn = (string)ac.GetCurrentPropertyValue(AutomationElement.HelpTextProperty);
                    int beginIndex = pn.IndexOf("[");
                    if (beginIndex < 0) return string.Empty;
                    // Unlike the serial-number parser, this one ends at " ]" instead of the next
                    // space, so "[ ABC123 ]" gives "ABC123" and the value itself may contain
                    // spaces.
                    int endIndex = pn.IndexOf(" ]", beginIndex + 2);
                    return pn.Substring(beginIndex + 2, endIndex - beginIndex - 2);
                }
            }
            catch
            {

            }

            return string.Empty;
        }

        /// <summary>
        /// Get PN in the warranty checker.
        /// 
        /// </summary>
        /// <returns></returns>
        private static string GetPnInHPWC()
        {
            try
            {
                // Searches the other program's window for the text element and returns its Name
                // property as is; '#' trimming is left to ProductNumber.
                AutomationElement ae = AutomationElement.RootElement.FindFirst(TreeScope.Children,
                    new PropertyCondition(AutomationElement.AutomationIdProperty, "HPWarrantyChecker.Views.ReminderStatus"))
                    .FindFirst(TreeScope.Subtree, new PropertyCondition(AutomationElement.AutomationIdProperty, "txtProductNumber"));

                if (ae != null)
                {
                    return (string)ae.GetCurrentPropertyValue(AutomationElement.NameProperty);
                }
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("Exception in GetPnInHPWC: " + ex.Message);
            }

            return string.Empty;
        }

        /// <summary>
        /// Takes an object so it matches the parameterized thread-start shape; the value is the
        /// query string built in PostIISLog.
        /// </summary>
        private static void PingWebServer(object urlObj)
        {
            try
            {
                //write to log
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage(urlObj.ToString());

                // The module path is built by plain concatenation, so FrameworkPath must end with
                // a path separator.
                string hpsfReportFilePath = SupportAssistantCommon.FrameworkPath + "Modules\\HPSFReport.exe";
                // When the signature check fails, the module is never loaded and the report goes
                // straight to the HTTP GET.
                if (!Validation.VerifyHPSignature(hpsfReportFilePath))
                {
                    OnlineReport(urlObj);
                    return;
                }

                // Calls SendReport on the module's ReportEngine type with the page name and the
                // query. A null return is taken to mean the module cannot send the report, and the
                // HTTP GET is used instead.
                if (HP.SupportFramework.Common.Utilities.DynamicInvoke.Invoke(hpsfReportFilePath,
                                                                              "HPSFReport.ReportEngine",
                                                                              "SendReport",
                                                                              new Object[] { "NPSFeedback.html", urlObj },
                                                                              null,
                                                                              false,
                                                                              false) == null)
                {
                    if (DebugLog.IsDebug)
                        DebugLog.LogDebugMessage("HPSFReport.exe doesn't support offline engine.");

                    OnlineReport(urlObj);
                }

            }
            catch (Exception e)
            {
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("Error when dynamic invoke offlie line API in HPSFReport.exe: " + e.Message);

                // Any exception from the signature check or the dynamic call also falls back to
                // HTTP, so one of the two paths is always attempted.
                OnlineReport(urlObj);
            }
        }

        private static void OnlineReport(object urlObj)
        {
            // A non-string argument becomes null here, and concatenating null adds nothing, so
            // only the bare page address would be requested.
            string url = urlObj as string;
            string serverUrl = "https://feedback.example" + @"/helpandsupport/NPSFeedback.html";
            // A plain GET with the report in the query string; nothing is done with the response
            // except closing it.
            var request = (HttpWebRequest)WebRequest.Create(serverUrl + url);
            request.Proxy = WebRequest.DefaultWebProxy;
            request.Timeout = 10000;//wait for 10 seconds 
            WebResponse response = null;
            try
            {
                // Network errors and timeouts are swallowed, so the calling thread just ends
                // without a report being sent.
                response = request.GetResponse();
            }
            catch
            {
            }
            finally
            {
                if (response != null)
                    response.Close();
            }
        }
    }

    /// <summary>
    /// Plain settable data holder for feedback fields, with a parameterless constructor so it can
    /// be created empty and filled through its properties.
    /// </summary>
    public class Payload
    {
        private string feedbackType;
        private string sourceId;
        private string pcTargetId;
        private string modelNumber;
        private string contextId_newSourcePoint;
        private string contextRevision_newContext;
        private string questionaireInfo;
        private string comments;
        private string dateCollected;

        public Payload()
        {

        }

        public string FeedbackType { get; set; }
        public string SourceId { get; set; }

        public string PcTargetId { get; set; }

        public string ModelNumber { get; set; }

        public string ContextId_newSourcePoint { get; set; }

        public string ContextRevision_newContext { get; set; }

        public string QuestionaireInfo { get; set; }

        public string Comments { get; set; }

        public string DateCollected { get; set; }
    }
}
