using System.Windows;
using BririDex.Model;
using BririDex.Views;

namespace BririDex
{
    /// <summary>
    /// The program's start: fills the run's payload from the launch arguments, then opens the
    /// survey window or the questionnaire page.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The one payload of the run, read by the page, the submit and the report.
        /// </summary>
        public PayloadVM saveData = new PayloadVM();
        public string _pcBrand;

        /// <summary>
        /// Each argument is Name=Value, split at the first '='; other names are ignored.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            foreach (string arg in e.Args)
            {
                string[] pair = arg.Split(new char[] { '=' }, 2);
                string value = pair.Length > 1 ? pair[1] : "";
                switch (pair[0])
                {
                    case "FeedbackType":
                        saveData.FeedbackType = value;
                        break;
                    case "SourceId":
                        saveData.SourceId = value;
                        break;
                    case "PcTargetId":
                        saveData.PcTargetId = value;
                        break;
                    case "ContextId_newSourcePoint":
                        saveData.ContextId_newSourcePoint = value;
                        break;
                    case "ContextRevision_newContext":
                        saveData.ContextRevision_newContext = value;
                        break;
                    case "Nav":
                        saveData.Nav = value;
                        break;
                    case "Brand":
                        _pcBrand = value;
                        break;
                    case "IsPromptedFeedback":
                        Report.IsPromptedFeedback = string.Compare(value, "True", true) == 0;
                        break;
                }
            }

            Views.MainWindow window = new Views.MainWindow();
            if (Report.IsPromptedFeedback)
            {
                // The main window stays hidden until the survey window has loaded its spec.
                window.ShowInTaskbar = false;
                new WebBrowserWindow(window.contentArea);
            }
            else
            {
                window.Show();
            }
        }

        /// <summary>
        /// A report marked to be sent later goes out before the process ends.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            if (Report.NeedToSendReport)
            {
                Report.PostIISLog();
            }
            base.OnExit(e);
        }
    }
}
