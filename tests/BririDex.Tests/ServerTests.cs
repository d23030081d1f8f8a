/*
 * Tests CFNPSSpecs.LoadSpec and ServerUtil.CFBaseURL against a local HttpListener that serves a
 * good, a cut-off or a missing spec, chosen by the path prefix put in ServerUtil.serverLocation.
 * xUnit builds a new instance for each test, so each test gets its own listener and serving thread
 * from the constructor, and Dispose closes the listener and clears the static location.
 * Report.ExceptionText is reset first, so an error left by an earlier test can't reach the
 * assertions.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BririDex.Model;
using HP.SupportFramework.Common.AppProperties;
using Microsoft.Win32;
using Xunit;

// The server tests share ServerUtil's cached address and Report's statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BririDex.Tests
{
    /// <summary>
    /// Serves the feedback server stand-in's spec under /good/, a cut-off spec under /bad/ and
    /// 404 elsewhere, on 127.0.0.1.
    /// </summary>
    public class ServerTests : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _prefix;

        public ServerTests()
        {
            // Binding to port 0 lets the system choose a free loopback port; its number builds the
            // prefix, and the probe is stopped so HttpListener can take the port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();

            _listener.Prefixes.Add(_prefix);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            Report.ExceptionText = null;
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    // Requests are answered one at a time on this thread; the
                    // HttpListenerException catch below lets the thread end without an unhandled
                    // error.
                    HttpListenerContext context = _listener.GetContext();
                    string path = context.Request.Url.AbsolutePath;
                    byte[] body = new byte[0];
                    if (path == "/good/CFNPSSpecs2.xml")
                    {
                        body = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CFNPSSpecs2.xml"));
                    }
                    else if (path == "/bad/CFNPSSpecs2.xml")
                    {
                        // This XML is cut off mid-document, so the test expects LoadSpec to return
                        // false and record a "LoadSpec error:" message.
                        body = Encoding.UTF8.GetBytes("<CFNPSSpecs><Properties><Version>2</Version>");
                    }
                    else
                    {
                        // Any other path, such as /missing/, gets a 404 with an empty body.
                        context.Response.StatusCode = 404;
                    }
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (HttpListenerException)
            {
            }
        }

        public void Dispose()
        {
            // serverLocation is static, so clearing it keeps one test's address from reaching the
            // next.
            ServerUtil.serverLocation = null;
            _listener.Close();
        }

        [Fact]
        public void LoadSpecPicksOneOfTheServedTemplates()
        {
            ServerUtil.serverLocation = _prefix + "good/";
            CFNPSSpecs specs = new CFNPSSpecs();

            Assert.True(specs.LoadSpec());

            Assert.Equal("1.0", CFNPSSpecs.SpecVer);
            Assert.False(specs.EnglishOnly);
            CFNPSSpecs.CFTemplate template = specs.CurrentTemplate;
            // The chosen template's name is expected to be copied into Report.Template.
            Assert.Equal(template.Name, Report.Template);
            Assert.Equal("commentsCounter", template.TextGroups["comments"]);
            // Either template is accepted, so each branch checks only the values expected for that
            // template in the shipped spec.
            if (template.Name == "Recommend")
            {
                Assert.Equal("Recommend.html|ThankYou.html|submitButton|690|500", string.Join("|", template.FileName, template.ClosurePage, template.SubmitButtonId, template.Width, template.FeedbackLimit));
                Assert.False(template.RadioGroups["recommend"]);
                Assert.True(template.RadioGroups["reason"]);
            }
            else
            {
                Assert.Equal("Satisfaction", template.Name);
                Assert.Equal(600, template.Width);
                Assert.False(template.RadioGroups["satisfied"]);
            }
        }

        [Fact]
        public void LoadSpecFailsQuietlyOnAMissingSpecAndReportsABrokenOne()
        {
            // A 404 is expected to give false without setting ExceptionText, while a broken spec
            // sets it; the constructor's reset is what makes this difference visible.
            ServerUtil.serverLocation = _prefix + "missing/";
            Assert.False(new CFNPSSpecs().LoadSpec());
            Assert.True(string.IsNullOrEmpty(Report.ExceptionText));

            ServerUtil.serverLocation = _prefix + "bad/";
            Assert.False(new CFNPSSpecs().LoadSpec());
            Assert.StartsWith("LoadSpec error:", Report.ExceptionText);
        }

        [Fact]
        public void CFBaseURLComesFromServerNameUIOrTheDefaultServer()
        {
            string keyPath = @"Software\" + SharedCommon.Set64BitPath() + @"MellaDor\CPSS8";
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyPath))
            {
                key.SetValue("ServerNameUI", "localhost:8443");
            }
            try
            {
                // Cleared so that CFBaseURL is worked out again instead of being taken from
                // serverLocation.
                ServerUtil.serverLocation = null;
                Assert.Equal("https://localhost:8443/CustomerFeedback/", ServerUtil.CFBaseURL);
            }
            finally
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath, true))
                {
                    key.DeleteValue("ServerNameUI");
                }
            }

            // With ServerNameUI deleted, the default server address is expected.
            ServerUtil.serverLocation = null;
            Assert.Equal("https://feedbackserver.example/CustomerFeedback/", ServerUtil.CFBaseURL);
        }
    }
}
