using System;
using System.Linq;
using System.Xml;
using HP.SupportFramework.Common.Utilities;
using HP.SupportFramework.Common.AppProperties;
using System.Net;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Web;

using System.Windows;
using System.Windows.Controls;

namespace BririDex.Model
{
    // internal class derived from WebClient, mainly to set a 5000ms request timeout
    internal class MyWebClient : System.Net.WebClient
    {
        /// <summary>
        /// Each request, including the spec download, fails with a WebException after 5000 ms.
        /// </summary>
        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest webRequest = base.GetWebRequest(uri);
            // set 5 seconds as timeout
            webRequest.Timeout = 5000;
            return webRequest;
        }
    }

    public class CFNPSSpecs
    {
        public static string SpecVer { get; set; }
        public bool EnglishOnly { get; set; }
        private List<CFTemplate> Templates = null;
        public CFTemplate CurrentTemplate;

        /// <summary>
        /// Sets the process-wide default for HttpWebRequest, so every request that uses the default
        /// policy bypasses the cache.
        /// </summary>
        static CFNPSSpecs ()
        {
            // avoid using local cached CFNPSSpec.xml
            try
            {
                HttpWebRequest.DefaultCachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);
            }
            catch { }
        }

        public CFNPSSpecs()
        {
        }

        /// <summary>
        /// Returns true only when the spec was downloaded and parsed and a template chosen; every
        /// failure returns false. Also sets Report.Template as a side effect.
        /// </summary>
        public bool LoadSpec()
        {
            bool specLoaded = false;
            // download the web spec
            MyWebClient webClient = new MyWebClient();
            try
            {
                string urlCFSpecXml = ServerUtil.CFBaseURL + "CFNPSSpecs2.xml";
                string specRawDoc = webClient.DownloadString(urlCFSpecXml);
                XmlDocument cfNPSSpecsXmlDoc = new XmlDocument();
                // With no resolver, external DTDs and entities in the downloaded XML are not
                // fetched.
                cfNPSSpecsXmlDoc.XmlResolver = null;
                cfNPSSpecsXmlDoc.LoadXml(specRawDoc);

                // Specs version
                SpecVer = cfNPSSpecsXmlDoc.DocumentElement.SelectSingleNode("Properties/Version").InnerText;

                // English Only
                this.EnglishOnly = string.Compare(cfNPSSpecsXmlDoc.DocumentElement.SelectSingleNode("Properties/EnglishOnly").InnerText, "True", true) == 0;

                Templates = new List<CFTemplate>();

                foreach (XmlNode cfTemplate in cfNPSSpecsXmlDoc.DocumentElement.SelectNodes("Templates/CFTemplate"))
                {
                    Templates.Add(new CFTemplate(cfTemplate));
                }

                Random rand = new Random();
                // Uniform pick over all templates. With zero templates, Next(0, 0) returns 0, and
                // indexing then throws, which makes LoadSpec return false.
                int randint = rand.Next(0, Templates.Count);
                this.CurrentTemplate = Templates[randint];

                Report.Template = CurrentTemplate.Name;

                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Web template URL: " + urlCFSpecXml);
                }

                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Current template name: " + CurrentTemplate.Name);
                }

                specLoaded = true;
            }
            catch (System.Net.WebException ex)
            {
                // There is actually a top-level catch-all handler for trapping unhandled exceptions, but that will cause GARBENO crash - intro error code 80131537
                // This function should gracefully handle situation when "CFNPSSPecs" cant be downloaded - either because of missing page or network issue.
                // In those situations, we need to let the calling function know and have it exit GARBENO gracefully.
                if (ex.Response == null || !(ex.Response is HttpWebResponse) || ((HttpWebResponse)ex.Response).StatusCode != HttpStatusCode.NotFound)
                {
                    Report.ExceptionText = "LoadSpec error: " + ex.Message;
                }

                specLoaded = false; // let the calling function know there is an issue
            }
            catch (System.Exception ex)
            {
                Report.ExceptionText = "LoadSpec error: " + ex.Message;

                specLoaded = false; // let the calling function know there is an issue
            }
            finally
            {
                webClient.Dispose();
            }

            // returns true if spec file is downloaded and parsed from web
            return specLoaded;
        }

        public class CFTemplate
        {
            public string Name;
            public string FileName;
            public string ClosurePage;
            public double Width;
            public string SubmitButtonId;
            public string FeedbackLimit;
            public Dictionary<string, bool> RadioGroups; // name, optional
            public Dictionary<string, string> TextGroups; //id, counter id ; this is a textarea control which the user can use to submit text feedback

            /// <summary>
            /// A missing element or attribute throws a NullReferenceException. A duplicate radio
            /// name or textarea id makes Add throw. Either way the whole spec load fails.
            /// </summary>
            public CFTemplate(XmlNode cfTemplateNode)
            {
                RadioGroups = new Dictionary<string, bool>();
                TextGroups = new Dictionary<string, string>();
                Name = cfTemplateNode.SelectSingleNode("Name").InnerText;

                FileName = cfTemplateNode.SelectSingleNode("FileName").InnerText;
                ClosurePage = cfTemplateNode.SelectSingleNode("ClosurePage").InnerText;
                SubmitButtonId = cfTemplateNode.SelectSingleNode("Submit").Attributes["id"].Value;
                Width = Convert.ToDouble(cfTemplateNode.SelectSingleNode("Width").InnerText);
                FeedbackLimit = cfTemplateNode.SelectSingleNode("FeedbackLimit").InnerText;

                foreach (XmlNode radioGroup in cfTemplateNode.SelectNodes("RadioGroups/Radio"))
                {
                    // Convert.ToBoolean accepts "True" or "False" in any case; other text throws.
                    RadioGroups.Add(radioGroup.Attributes["name"].Value, Convert.ToBoolean(radioGroup.Attributes["optional"].Value));
                }

                foreach (XmlNode textGroup in cfTemplateNode.SelectNodes("TextGroups/TextArea"))
                {
                    TextGroups.Add(textGroup.Attributes["id"].Value, textGroup.Attributes["counterId"].Value);
                }
            }
        }
    }
}
