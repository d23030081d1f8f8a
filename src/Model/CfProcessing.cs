/*
 * Turns the answers of a feedback form into an XML payload file and hands that file to an external
 * program. SendInputData drives the flow: PopulateSaveData copies the form's choices, a model
 * number and a UTC timestamp into a PayloadVM, Save and PopulateXML write that object as indented
 * XML, a copy is named after the checksum of the file's bytes, and CallCeement starts the program
 * found through the registry or under Program Files. The cfVM field is shared state that each
 * public entry method sets before IsYesSelected and IsNoSelected read it. DebugMessage records
 * failures throughout, but only while _isDebug is true.
 */
using System;
using System.IO;
using System.Xml;
using Microsoft.VisualBasic;
using System.Windows.Forms;
using System.Globalization;
using Microsoft.Win32;
using System.Management;
using HP.SupportFramework.HPSFReporting;
using HP.SupportFramework.Common.AppProperties;

namespace BririDex.Model
{
    public class CfProcessing
    {
        /// <summary>
        /// When false, DebugMessage does nothing, so every error caught in this class passes
        /// without a log line or popup.
        /// </summary>
        bool _isDebug;
        /// <summary>
        /// Writer for the debug log; DebugMessage opens it for each message and then closes and
        /// clears it, so it is null between calls.
        /// </summary>
        StreamWriter _logFile;
        /// <summary>
        /// Form view model set by SendInputData, ShowTempSave and PopulateSaveData; IsYesSelected
        /// and IsNoSelected read it and would throw on null if called before one of those.
        /// </summary>
        private CustomerFeedbackVM cfVM;
        /// <summary>
        /// Split separators: ';' separates name=value pairs in PcTargetId and QuestionaireInfo, and
        /// '=' separates a name from its value within a pair.
        /// </summary>
        private char[] _delimiterCharsSemiColon = new char[] { ';' };
        private char[] _delimiterCharsEquals = new char[] { '=' };

        /// <summary>
        /// Invoked on Submit Click
        /// </summary>
        public void SendInputData(CustomerFeedbackVM obj)
        {
            // Order matters: the payload is filled before it is saved, the saved file is read back
            // for its checksum, copies are made, the external program is started, and only then is
            // the XML deleted; the .cee copies stay behind. Any failure after the folder step
            // lands in the outer catch.
            cfVM = obj;
            // The App's saveData is passed to PopulateSaveData and Save below, so the Brand pair
            // and answers are added to it directly.
            PayloadVM saveDataCee = (System.Windows.Application.Current as App).saveData; // in App.xaml.cs

            try
            {
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\MellaDor" + "\\" + 
                                     Application.ProductName + "\\1.0.0.0\\cee";

                if (!Directory.Exists(appDataPath))
                {
                    try
                    {
                        Directory.CreateDirectory(appDataPath);
                    }
                    catch (Exception ex)
                    {
                        DebugMessage(appDataPath + ": " + ex.Message);
                        // This return leaves the method before the close command at the end, so
                        // the form stays open when the folder can't be created.
                        return;
                    }
                }

                PopulateSaveData(saveDataCee, cfVM);

                appDataPath += "\\";
                // The file name is a fixed prefix plus the current local time in the pattern
                // shown, placed in the folder built above.
                string xmlFilePath = appDataPath + "GARBENO" + String.Format("{0:hhhmmss}", DateTime.Now) + ".xml";
                Save(xmlFilePath, saveDataCee);

                //ceement asset point event file naming convention
                CRC32Util oCRC32 = new CRC32Util();
                FileStream fileIn = new FileStream(xmlFilePath, FileMode.Open);
                BinaryReader reader = new BinaryReader(fileIn);
                // Reads the whole file into memory; the returned value, as text, becomes the name
                // of the .cee copies.
                long crcReturn = oCRC32.getCRC32(reader.ReadBytes(Convert.ToInt32(fileIn.Length)));
                // Closing the reader also closes fileIn, releasing the file before it is copied
                // and later deleted.
                reader.Close();

                // File.Copy without an overwrite flag throws when the target exists, so a repeated
                // checksum ends in the outer catch before the launch and the delete.
                File.Copy(xmlFilePath, appDataPath + crcReturn.ToString() + ".cee");

                // copy the file to the sendlogs directory
                if (getSendLogKey())
                {
                    // The Logs and Send folders sit under the machine-wide application-data
                    // directory, not the per-user one used above.
                    string logPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\MellaDor\\HP Support Framework\\Logs\\";
                    string logSendPath = logPath + "Send\\";
                    try
                    {
                        // Failures here are ignored; if Send is still missing, the copy below
                        // throws and the outer catch logs it.
                        Directory.CreateDirectory(logPath);
                        Directory.CreateDirectory(logSendPath);
                    }
                    catch { }
                    File.Copy(xmlFilePath, logSendPath + crcReturn.ToString() + ".cee");
                }
                // The program is started but not waited for, so the delete below runs right after
                // launch.
                CallCeement();

                File.Delete(xmlFilePath);
            }
            catch (Exception except)
            {
                DebugMessage("Error in submit: " + except.Message, true);
            }

            // Reached after success and after the outer catch, but not after the early return
            // above.
            cfVM.CloseBtn.Execute(null);
        }

        /// <summary>
        /// Returns true only when the registry value SendLog is the string "1". A missing key makes
        /// OpenSubKey return null and the dereference throw; a non-string value makes the cast
        /// throw; both land in the catch and give false, as does an absent value, which defaults to
        /// "0".
        /// </summary>
        internal bool getSendLogKey()
        {
            try
            {
                if ((string)Registry.LocalMachine.OpenSubKey("Software\\" + SharedCommon.Set64BitPath() + "MellaDor\\HPSATest").GetValue("SendLog", "0") == "1")
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Developement Use Only - Invoked by the Save button    
        /// </summary>
        public void ShowTempSave(CustomerFeedbackVM obj)
        {
            // Builds a fresh PayloadVM holding five fields taken from the App's payload, so the
            // Brand pair appended by PopulateSaveData changes only this preview object and not the
            // App's saveData that SendInputData later submits.
            cfVM = obj;
            PayloadVM saveDataLocal = new PayloadVM();
            saveDataLocal.FeedbackType = (System.Windows.Application.Current as App).saveData.FeedbackType;
            saveDataLocal.SourceId = (System.Windows.Application.Current as App).saveData.SourceId;
            saveDataLocal.PcTargetId = (System.Windows.Application.Current as App).saveData.PcTargetId;
            saveDataLocal.ContextId_newSourcePoint = (System.Windows.Application.Current as App).saveData.ContextId_newSourcePoint;
            saveDataLocal.ContextRevision_newContext = (System.Windows.Application.Current as App).saveData.ContextRevision_newContext;

            PopulateSaveData(saveDataLocal, cfVM);

            // Shows the payload's ToString text in an information box; nothing is written to disk.
            Interaction.MsgBox(
                    saveDataLocal.ToString(),
                    MsgBoxStyle.Information,
                    null);
        }

        /// <summary>
        /// Populate save data object
        /// </summary>
        public void PopulateSaveData(PayloadVM saveDataLocal, CustomerFeedbackVM obj)
        {
            // Fills the payload in place: appends a Brand pair to PcTargetId, builds
            // QuestionaireInfo, copies the comment text when a choice was made, looks up a model
            // number and stamps the time. It appends rather than replaces, so calling it twice on
            // the same object adds a second ";Brand=" pair.
            cfVM = obj;
            bool isHP = false;
            try
            {
                // If reading the flag throws, isHP stays false and the Brand value is left empty.
                isHP = SupportAssistantCommon.IsHPMachine;
            }
            catch
            {
                //isHP remains false
            }

            if (isHP)
            {
                // Example: a PcTargetId of "serial=X" with brand "B" becomes "serial=X;Brand=B";
                // PopulateXML later splits it into two attributes.
                saveDataLocal.PcTargetId = saveDataLocal.PcTargetId + ";Brand=" + (System.Windows.Application.Current as App)._pcBrand;
            }
            else
            {
                saveDataLocal.PcTargetId += ";Brand=";
            }

            // Encodes the answers as name=value pairs ending in ';', e.g. Yes with its second
            // sub-choice gives "mainOption=1;subOption=2;"; with no choice at all it stays
            // "mainOption=" and the comment text is not copied.
            string QuestionaireInfo = "mainOption=";
            if (IsYesSelected())
            {
                // IsYesSelected guarantees one of the two Yes buttons is checked, so one of the
                // branches below adds the sub-choice.
                QuestionaireInfo += "1;subOption=";
                if (cfVM.RadioYes1IsCheck)
                {
                    QuestionaireInfo += "1;";
                }
                else if (cfVM.RadioYes2IsCheck)
                {
                    QuestionaireInfo += "2;";
                }
                saveDataLocal.Comments = cfVM.CommentsText;
            }
            else if (IsNoSelected())
            {
                // Checked only when no Yes button is set, so Yes wins if both groups somehow have
                // a check.
                QuestionaireInfo += "2;subOption=";
                if (cfVM.RadioNo1IsCheck)
                {
                    QuestionaireInfo += "1;";
                }
                else if (cfVM.RadioNo2IsCheck)
                {
                    QuestionaireInfo += "2;";
                }
                else if (cfVM.RadioNo3IsCheck)
                {
                    QuestionaireInfo += "3;";
                }
                else if (cfVM.RadioNo4IsCheck)
                {
                    QuestionaireInfo += "4;";
                }
                else if (cfVM.RadioNo5IsCheck)
                {
                    QuestionaireInfo += "5;";
                }
                saveDataLocal.Comments = cfVM.CommentsText;
            }

            saveDataLocal.QuestionaireInfo = QuestionaireInfo;

            try
            {
                // The first source is the INI-style file named in the registry; the WMI and file
                // chain in GetModelNumberForNPC is tried only when that yields null or empty.
                saveDataLocal.ModelNumber = GetModelNumberForCPC();
                if (string.IsNullOrEmpty(saveDataLocal.ModelNumber))
                {
                    saveDataLocal.ModelNumber = GetModelNumberForNPC();
                }
            }
            catch (Exception except)
            {
                // An exception here leaves ModelNumber as it was; the timestamp below is still
                // set.
                DebugMessage("Error getting model number" + except.Message);
            }

            // The invariant culture keeps the format the same on every locale, for example
            // "03/07/2024 14:05:09 UTC", on the 24-hour clock.
            // The same value is written as both start and end in the XML.
            saveDataLocal.DateCollected = DateTime.UtcNow.ToString("MM/dd/yyyy HH:mm:ss UTC", CultureInfo.InvariantCulture);
        }  // end PopulateSaveData

        /// <summary>
        /// Send save data file to CEEment.
        /// </summary>
        void CallCeement()
        {
            // Finds the program's path: the CeePath value from a registry key in the native view,
            // then the Wow6432Node view, and when both are missing a fixed path under Program
            // Files.
            try
            {
                RegistryKey ceeKey = Registry.LocalMachine.OpenSubKey("Software\\MELLADOR\\SDPApp", false);
                if (ceeKey == null)
                {
                    ceeKey = Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\MELLADOR\\SDPApp", false);
                }
                string ceeRegValue = null;
                if (ceeKey == null)
                {
                    DebugMessage("ceement key non existant");
                    string progFilesPath = Environment.GetEnvironmentVariable("programfiles");
                    // When SharedCommon.Is64BitSystem is true, the folder from ProgramFiles(x86)
                    // is used instead.
                    if (SharedCommon.Is64BitSystem)
                    {
                        progFilesPath = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                    }

                    string ceePath = progFilesPath + "\\mellador\\sdp\\ceement\\hpcee.exe";
                    // Only the first candidate is checked for existence; the second is used
                    // unchecked, and Process.Start throws if it is missing, which the catch below
                    // logs.
                    if (!File.Exists(ceePath))
                    {
                        ceePath = progFilesPath + "\\mellador\\HP Ceement\\HPCee.exe";
                    }
                    ceeRegValue = ceePath;
                }
                else
                {
                    // A key without CeePath yields an empty string, and starting an empty file
                    // name throws into the catch below.
                    ceeRegValue = Convert.ToString(ceeKey.GetValue("CeePath", "", RegistryValueOptions.None));
                }

                // The registry value may contain %variables%, which are expanded before launch.
                System.Diagnostics.ProcessStartInfo oInfo = new System.Diagnostics.ProcessStartInfo(Environment.ExpandEnvironmentVariables(ceeRegValue));
                oInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                // The only argument passed is CFASL, the same name written as appName in the XML.
                oInfo.Arguments = "CFASL";
                System.Diagnostics.Process.Start(oInfo);
            }
            catch (Exception except)
            {
                DebugMessage("Error calling Ceement: " + except.Message);
            }
        }   // end callCeement

        /// <summary>
        /// Delegates to SharedCommon.LaunchRedirector with a fixed key; nothing else happens here.
        /// </summary>
        public void ShowOnlinePrivacy()
        {
            SharedCommon.LaunchRedirector("hpprivacy");
        }

        /// <summary>
        /// True when either Yes radio button is checked; reads cfVM, so that field must be set
        /// first.
        /// </summary>
        private bool IsYesSelected()
        {
            if (cfVM.RadioYes1IsCheck | cfVM.RadioYes2IsCheck)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when any of the five No radio buttons is checked.
        /// </summary>
        private bool IsNoSelected()
        {
            if (cfVM.RadioNo1IsCheck | cfVM.RadioNo2IsCheck | cfVM.RadioNo3IsCheck | cfVM.RadioNo4IsCheck | cfVM.RadioNo5IsCheck)
            {
                return true;
            }
            return false;
        }
        // Save the saveData object via the XmlDocument class
        //
        public bool Save(String fileName, PayloadVM saveData)
        {
            // Always returns true; an error while building or writing the file is thrown to the
            // caller rather than reported through the result.
            XmlDocument xmlDoc = new XmlDocument();

            PopulateXML(xmlDoc, fileName, saveData);

            return true;
        }  // end Save method

        #region populateXML
        /// <summary>
        /// Builds the whole document and writes it to fileName. A payload root holds
        /// session-tracking-info (appName plus feedbackType, start, end and appVersion children)
        /// and three element nodes with sequence-id 1 to 3: systemInfo (model number and PcTargetId
        /// pairs), source (launch point, context id and revision) and feedback (questionnaire pairs
        /// and comments). Each datum is an attribute child carrying name and value attributes.
        /// </summary>
        private void PopulateXML(XmlDocument xmlDoc, String fileName, PayloadVM saveData)
        {
            // Make and add main tag
            XmlNode node = xmlDoc.CreateElement("payload");
            xmlDoc.AppendChild(node);

            // Make and add session-tracking-info tag and main tag
            XmlNode rootNode = xmlDoc.CreateElement("session-tracking-info");
            node.AppendChild(rootNode);

            //creating an attribute
            XmlAttribute appName = xmlDoc.CreateAttribute("appName");
            //set the value for the attribute
            appName.Value = "CFASL";
            //add the attribute to the session-tracking-info tag
            rootNode.Attributes.Append(appName);

            //Create first child tags 
            XmlNode childNode = xmlDoc.CreateElement("attribute");
            //creating attribute
            XmlAttribute attribute = xmlDoc.CreateAttribute("name");
            XmlAttribute attributeValue = xmlDoc.CreateAttribute("value");
            //set value of attribute
            attribute.Value = "feedbackType";
            attributeValue.Value = saveData.FeedbackType;     //passed in

            //appending attribute
            childNode.Attributes.Append(attribute);
            childNode.Attributes.Append(attributeValue);
            rootNode.AppendChild(childNode);

            //Create first child tags 
            childNode = xmlDoc.CreateElement("attribute");
            //creating attribute
            attribute = xmlDoc.CreateAttribute("name");
            attributeValue = xmlDoc.CreateAttribute("value");
            //set value of attribute
            attribute.Value = "start";
            // Start and end both take the single DateCollected value.
            attributeValue.Value = saveData.DateCollected;  //passed in

            //appending attribute
            childNode.Attributes.Append(attribute);
            childNode.Attributes.Append(attributeValue);
            rootNode.AppendChild(childNode);

            //Create first child tags 
            childNode = xmlDoc.CreateElement("attribute");
            //creating attribute
            attribute = xmlDoc.CreateAttribute("name");
            attributeValue = xmlDoc.CreateAttribute("value");
            //set value of attribute
            attribute.Value = "end";
            attributeValue.Value = saveData.DateCollected;  //passed in

            //appending attribute
            childNode.Attributes.Append(attribute);
            childNode.Attributes.Append(attributeValue);
            rootNode.AppendChild(childNode);

            //Create first child tags 
            childNode = xmlDoc.CreateElement("attribute");
            //creating attribute
            attribute = xmlDoc.CreateAttribute("name");
            attributeValue = xmlDoc.CreateAttribute("value");
            //set value of attribute
            attribute.Value = "appVersion";
            // Application.ProductVersion comes from the running assembly, not from the payload.
            attributeValue.Value = Application.ProductVersion;  // the build version

            //appending attribute
            childNode.Attributes.Append(attribute);
            childNode.Attributes.Append(attributeValue);
            rootNode.AppendChild(childNode);

            // create new payload node 
            XmlNode elementNode = xmlDoc.CreateElement("element");
            node.AppendChild(elementNode);

            attribute = xmlDoc.CreateAttribute("name");
            attribute.Value = "systemInfo";
            elementNode.Attributes.Append(attribute);
            XmlAttribute attributeType = xmlDoc.CreateAttribute("type");
            attributeType.Value = "PCDetails";
            elementNode.Attributes.Append(attributeType);
            XmlAttribute attributeSequenceId = xmlDoc.CreateAttribute("sequence-id");
            attributeSequenceId.Value = "1";
            elementNode.Attributes.Append(attributeSequenceId);

            childNode = xmlDoc.CreateElement("attribute");
            elementNode.AppendChild(childNode);

            //creating attribute
            attribute = xmlDoc.CreateAttribute("name");
            //set value of attribute
            attributeValue = xmlDoc.CreateAttribute("value");
            attribute.Value = "modelNumber";
            attributeValue.Value = saveData.ModelNumber;  //passed in

            //appending attribute
            childNode.Attributes.Append(attribute);
            childNode.Attributes.Append(attributeValue);
            // Example: "serial=X;Brand=" splits into "serial=X" and "Brand=", giving serial=X and
            // Brand with an empty value; a pair like "a=b=c" keeps only a and b, since pieces past
            // index 1 are ignored.
            string[] PcTargetsArr = saveData.PcTargetId.Split(_delimiterCharsSemiColon);
            for (short i = 0; i < PcTargetsArr.Length; i++)
            {
                //Create name/value tags 
                childNode = xmlDoc.CreateElement("attribute");
                //creating attribute
                attribute = xmlDoc.CreateAttribute("name");
                //set value of attribute
                attributeValue = xmlDoc.CreateAttribute("value");

                string[] PcTargetsArrSub = PcTargetsArr[i].Split(_delimiterCharsEquals);  // independent array pointer

                if (PcTargetsArrSub.Length > 1)  // entries without an equal sign are skipped
                {
                    // The child is attached only inside this branch, so nodes made for entries
                    // without '=' are simply dropped.
                    elementNode.AppendChild(childNode);
                    attribute.Value = PcTargetsArrSub[0];
                    attributeValue.Value = PcTargetsArrSub[1];

                    //appending attribute
                    childNode.Attributes.Append(attribute);
                    childNode.Attributes.Append(attributeValue);
                }
            }

            /////////////////////////////////////////////////////////////////
            // create new payload node 
            elementNode = xmlDoc.CreateElement("element");
            node.AppendChild(elementNode);

            attribute = xmlDoc.CreateAttribute("name");
            attribute.Value = "source";
            elementNode.Attributes.Append(attribute);
            attributeType = xmlDoc.CreateAttribute("type");
            attributeType.Value = "sourceDetails";
            elementNode.Attributes.Append(attributeType);
            attributeSequenceId = xmlDoc.CreateAttribute("sequence-id");
            attributeSequenceId.Value = "2";
            elementNode.Attributes.Append(attributeSequenceId);

            //Create part of the payload 
            childNode = xmlDoc.CreateElement("attribute");
            elementNode.AppendChild(childNode);

            //creating attribute
            attribute = xmlDoc.CreateAttribute("name");
            //set value of attribute
            attributeValue = xmlDoc.CreateAttribute("value");
            attribute.Value = "launchPoint";
            attributeValue.Value = saveData.SourceId;  //passed in

            //appending attribute
            childNode.Attributes.Append(attribute);
            childNode.Attributes.Append(attributeValue);

            //Create part of the payload 
            childNode = xmlDoc.CreateElement("attribute");
            elementNode.AppendChild(childNode);

            //creating attribute
            attribute = xmlDoc.CreateAttribute("name");
            //set value of attribute
            attributeValue = xmlDoc.CreateAttribute("value");
            attribute.Value = "contextId";
            attributeValue.Value = saveData.ContextId_newSourcePoint;  //passed in

            //appending attribute
            childNode.Attributes.Append(attribute);
            childNode.Attributes.Append(attributeValue);

            //Create part of the payload 
            childNode = xmlDoc.CreateElement("attribute");
            elementNode.AppendChild(childNode);

            //creating attribute
            attribute = xmlDoc.CreateAttribute("name");
            //set value of attribute
            attributeValue = xmlDoc.CreateAttribute("value");
            attribute.Value = "contextRevision";
            attributeValue.Value = saveData.ContextRevision_newContext;  //passed in

            //appending attribute
            childNode.Attributes.Append(attribute);
            childNode.Attributes.Append(attributeValue);

            /////////////////////////////////////////////////////////////////
            // create new payload node 
            elementNode = xmlDoc.CreateElement("element");
            node.AppendChild(elementNode);

            attribute = xmlDoc.CreateAttribute("name");
            attribute.Value = "feedback";
            elementNode.Attributes.Append(attribute);
            attributeType = xmlDoc.CreateAttribute("type");
            attributeType.Value = "QuestionsAndComments";
            elementNode.Attributes.Append(attributeType);
            attributeSequenceId = xmlDoc.CreateAttribute("sequence-id");
            attributeSequenceId.Value = "3";
            elementNode.Attributes.Append(attributeSequenceId);

            // The trailing ';' in QuestionaireInfo yields a final empty entry, which the check
            // below skips; "mainOption=" alone still gives a mainOption attribute with an empty
            // value.
            string[] QuestionaireInfoArr = saveData.QuestionaireInfo.Split(_delimiterCharsSemiColon);
            for (short i = 0; i < QuestionaireInfoArr.Length; i++)
            {
                //Create name/value tags 
                childNode = xmlDoc.CreateElement("attribute");
                //creating attribute
                attribute = xmlDoc.CreateAttribute("name");
                //set value of attribute
                attributeValue = xmlDoc.CreateAttribute("value");

                string[] QuestionaireInfoArrSub = QuestionaireInfoArr[i].Split(_delimiterCharsEquals);  // independent array pointer

                if (QuestionaireInfoArrSub.Length > 1)  // entries without an equal sign are skipped
                {
                    elementNode.AppendChild(childNode);
                    attribute.Value = QuestionaireInfoArrSub[0];
                    attributeValue.Value = QuestionaireInfoArrSub[1];

                    //appending attribute
                    childNode.Attributes.Append(attribute);
                    childNode.Attributes.Append(attributeValue);
                }
            }

            // Comments is written after the questionnaire pairs even when no choice set it.
            childNode = xmlDoc.CreateElement("attribute");
            elementNode.AppendChild(childNode);
            attribute = xmlDoc.CreateAttribute("name");
            attributeValue = xmlDoc.CreateAttribute("value");
            attribute.Value = "comments";
            attributeValue.Value = saveData.Comments;
            childNode.Attributes.Append(attribute);
            childNode.Attributes.Append(attributeValue);

            // Pretty print the XML text, otherwise it is all in one line.
            //

            XmlTextWriter xw = new XmlTextWriter(fileName, System.Text.Encoding.UTF8);

            // Four-space indentation and UTF-8 encoding; the file at fileName is created or
            // overwritten.
            xw.Formatting = Formatting.Indented;
            xw.Indentation = 4;
            xmlDoc.Save(xw);

            // Closing the writer flushes it and releases the file so SendInputData can reopen it
            // for the checksum.
            xw.Close();
        }  // end PopulateXML
        #endregion


        /// <summary>
        /// Reads a file path from the RStonePost value under the .DEFAULT user hive, then pulls the
        /// ModelNumber= entry from that file. Returns an empty string when the key, the value or
        /// the entry is missing, or on any error.
        /// </summary>
        string GetModelNumberForCPC()
        {
            string returnValue = "";

            try
            {
                RegistryKey hkeyUser = Registry.Users.OpenSubKey(@".DEFAULT\Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders\HP\HPQware", false);
                if (hkeyUser == null)
                {
                    DebugMessage("RSKey is not present");
                }
                else
                {
                    string RSFile = System.Convert.ToString(hkeyUser.GetValue(@"RStonePost", ""));
                    // A missing value gives "", which getINIValue reports as a file that does not
                    // exist.
                    returnValue = getINIValue(RSFile, @"ModelNumber=");
                }
            }
            catch (Exception except)
            {
                DebugMessage("Error getting CPC ModelNumber: " + except.Message);
            }

            return returnValue;
        }

        /// <summary>
        /// Tries three sources in turn, each only when the previous one produced nothing: SKUNumber
        /// of Win32_ComputerSystemProduct, SystemSKU of MS_SystemInformation in the root/wmi
        /// namespace, and an XML file beside a program path read from the registry. The result is
        /// wmiModel; returnValue only holds that path.
        /// </summary>
        string GetModelNumberForNPC()
        {
            string returnValue = "";
            string wmiModel = "";
            try
            {
                var searcher = new ManagementObjectSearcher("Select * from Win32_ComputerSystemProduct");
                foreach (ManagementObject obj in searcher.Get())
                {
                    // With several instances the last one wins; a null property makes ToString
                    // throw, and the catch keeps whatever was read before.
                    wmiModel = obj["SKUNumber"].ToString();
                }
                DebugMessage("model obtained from WMI->Win32_ComputerSystemProduct->SKUNumber: " + wmiModel);
            }
            catch (Exception except)
            {
                DebugMessage("Error obtaining SKUNumber from Win32_ComputerSystemProduct: " + except.Message);
            }
            if (string.IsNullOrEmpty(wmiModel))
            {
                try
                {
                    var searcher = new ManagementObjectSearcher("root/wmi", "Select * from MS_SystemInformation");
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        wmiModel = obj["SystemSKU"].ToString();
                    }
                    DebugMessage("model obtained from WMI->MS_SystemInformation->SystemSKU: " + wmiModel);
                }
                catch (Exception except)
                {
                    DebugMessage("Error obtaining SystemSKU from MS_SystemInformation: " + except.Message);
                }
            }
            if (string.IsNullOrEmpty(wmiModel))
            {
                RegistryKey hkeyHPSI = null;
                try
                {
                    // get HPSI launchPath
                    try
                    {
                        hkeyHPSI = Registry.LocalMachine.OpenSubKey(@"Software\MellaDor\HPActiveSupport\HPSI", false);
                        if (hkeyHPSI == null)
                        {
                            hkeyHPSI = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\MellaDor\HPActiveSupport\HPSI", false);
                        }
                        if (hkeyHPSI != null)
                        {
                            // try launchPath then Path
                            returnValue = Convert.ToString(hkeyHPSI.GetValue("launchPath", ""));
                            if (string.IsNullOrEmpty(returnValue))
                            {
                                returnValue = Convert.ToString(hkeyHPSI.GetValue("Path", ""));
                            }
                        }
                    }
                    catch (Exception) { }

                    if (!string.IsNullOrEmpty(returnValue))
                    {
                        // Cuts the path back to its folder, e.g. "C:\Tools\App\run.exe" becomes
                        // "C:\Tools\App"; a path with no backslash makes Substring throw, which
                        // the outer catch logs.
                        returnValue = returnValue.Substring(0, returnValue.LastIndexOf("\\"));

                        // systeminfoaa.xml takes precedence; SystemInfoSI.xml is read only when it
                        // is absent.
                        if (File.Exists(returnValue + "\\systeminfoaa.xml"))
                        {
                            XmlDocument xmlDoc = new XmlDocument();
                            try
                            {
                                xmlDoc.Load(returnValue + "\\systeminfoaa.xml");
                                // If any step of the path is missing, SelectSingleNode returns
                                // null and InnerText throws, leaving wmiModel empty.
                                wmiModel = xmlDoc.SelectSingleNode("/CIM/MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='Win32_ComputerSystemProduct']/PROPERTY[@NAME='SKUNumber']/VALUE").InnerText;
                                DebugMessage("model obtained from systeminfoaa.xml->SKUNumber: " + wmiModel);
                            }
                            catch (Exception except)
                            {
                                DebugMessage("Error parsing systeminfoaa.xml : " + except.Message);
                            }
                        }
                        else if (File.Exists(returnValue + "\\SystemInfoSI.xml"))
                        {
                            XmlDocument xmlDoc = new XmlDocument();
                            try
                            {
                                xmlDoc.Load(returnValue + "\\SystemInfoSI.xml");
                                // This path is relative to the document's root element, unlike the
                                // absolute path above.
                                wmiModel = xmlDoc.DocumentElement.SelectSingleNode("Win32_ComputerSystemProduct/SKUNumber").InnerText;
                                DebugMessage("model obtained from SystemInfoSI.xml->Win32_ComputerSystemProduct->SKUNumber: " + wmiModel);
                            }
                            catch (Exception except)
                            {
                                DebugMessage("Error parsing SystemInfoSI.xml : " + except.Message);
                            }
                        }
                    }
                }

                catch (Exception except)
                {
                    DebugMessage("Error getting NPC ModelNumber: " + except.Message);
                }
            }

            return wmiModel;
        }

        /// <summary>
        /// Returns the text between searchStr and the next carriage return, matching searchStr
        /// without regard to case. Example: with contents "Foo=1\r\nModelNumber=ABC12\r\n" and
        /// "ModelNumber=", indx points at the match, indx2 at the "\r" after ABC12, and the length
        /// indx2 - indx - 12 picks out "ABC12". Returns "" when the file or the key is missing.
        /// </summary>
        private string getINIValue(string RSFile, string searchStr)
        {
            string returnValue = "";

            try
            {
                if (File.Exists(RSFile))
                {
                    StreamReader sr = new StreamReader(RSFile);
                    string initContents = sr.ReadToEnd();
                    sr.Close();

                    Int32 indx = initContents.ToLower().IndexOf(searchStr.ToLower());

                    // A match at offset 0, on the very first line, counts too.
                    if (indx >= 0)
                    {
                        // A match on a final line with no "\r" after it gives -1 here, so the
                        // value stays "".
                        Int32 indx2 = initContents.IndexOf("\r", indx);
                        if (indx2 > 0)
                        {
                            // Only the key is compared without case; the value keeps its original
                            // casing, taken from the unlowered text.
                            returnValue = initContents.Substring(indx + searchStr.Length, indx2 - indx - searchStr.Length);
                        }
                    }
                }
                else
                {
                    DebugMessage(RSFile + ": does not exist");
                }
            }
            catch (Exception except)
            {
                DebugMessage("Error getting INI Value for " + searchStr + " in " + RSFile + " : " + except.Message);
            }

            return returnValue;
        }


        /// <summary>
        /// Does nothing unless _isDebug is true. Otherwise it may show a popup, then appends a line
        /// stamped with the local time to a log file in a logs folder under
        /// Application.CommonAppDataPath.
        /// </summary>
        public void DebugMessage(string msg, bool popup = false)
        {
            if (_isDebug)
            {
                if (popup)
                {
                    Interaction.MsgBox(
                                        msg,
                                        MsgBoxStyle.Exclamation,
                                        null);
                }

                if (_logFile == null)
                {
                    try
                    {
                        string logFilePath = Application.CommonAppDataPath + "\\logs";

                        if (!System.IO.Directory.Exists(logFilePath))
                        {
                            System.IO.Directory.CreateDirectory(logFilePath);
                        }
                        // The true argument opens in append mode, so earlier messages are kept; if
                        // creating the folder or the writer fails, the message is dropped.
                        _logFile = new StreamWriter(logFilePath + "\\GARBENO.log", true);
                    }

                    catch (Exception) { return; }
                }

                _logFile.WriteLine(Convert.ToString(Microsoft.VisualBasic.DateAndTime.Now) + ": " + msg);
                // Closing and clearing after every line means the file is not held open between
                // messages, and the next call reopens it.
                _logFile.Close();
                _logFile = null;
            }
        }
    }
}
