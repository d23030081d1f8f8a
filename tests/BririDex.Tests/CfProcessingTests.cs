/*
 * Saves a PayloadVM through CfProcessing.Save to a temporary file and loads the file back as XML.
 * Attributes flattens each section's attribute elements into name=value strings, which are
 * compared with the values expected from the payload's fields.
 */
using System.IO;
using System.Linq;
using System.Xml;
using BririDex.Model;
using Xunit;

namespace BririDex.Tests
{
    public class CfProcessingTests
    {
        /// <summary>
        /// Keeps document order, so a whole section can be compared as one array.
        /// </summary>
        private static string[] Attributes(XmlDocument payload, string parentPath)
        {
            return payload.SelectNodes(parentPath + "/attribute").Cast<XmlElement>()
                .Select(attribute => attribute.GetAttribute("name") + "=" + attribute.GetAttribute("value")).ToArray();
        }

        [Fact]
        public void SaveWritesTheSessionThePcDetailsAndTheAnswers()
        {
            // PcTargetId is expected to split at ';' into a=1 and Brand=X, dropping the part that
            // has no '='; QuestionaireInfo's trailing ';' is expected to add no attribute.
            PayloadVM saveData = new PayloadVM
            {
                FeedbackType = "3",
                PcTargetId = "a=1;Brand=X;junk",
                ModelNumber = "M1",
                QuestionaireInfo = "mainOption=2;subOption=3;",
                Comments = "too slow",
                DateCollected = "03/07/2024 14:05:09 UTC",
            };
            string fileName = Path.GetTempFileName();
            try
            {
                Assert.True(new CfProcessing().Save(fileName, saveData));

                XmlDocument payload = new XmlDocument();
                payload.Load(fileName);
                Assert.Equal("CFASL", payload.SelectSingleNode("/payload/session-tracking-info/@appName").Value);
                // Only the first three session attributes are compared; start and end are both
                // expected to equal DateCollected.
                Assert.Equal(new[] { "feedbackType=3", "start=03/07/2024 14:05:09 UTC", "end=03/07/2024 14:05:09 UTC" },
                    Attributes(payload, "/payload/session-tracking-info").Take(3));

                Assert.Equal(new[] { "modelNumber=M1", "a=1", "Brand=X" }, Attributes(payload, "/payload/element[@name='systemInfo']"));
                Assert.Equal(new[] { "mainOption=2", "subOption=3", "comments=too slow" }, Attributes(payload, "/payload/element[@name='feedback']"));
            }
            finally
            {
                // The temporary file is removed even when an assertion fails.
                File.Delete(fileName);
            }
        }
    }
}
