using HP.SupportFramework.Common.AppProperties;
using HP.SupportFramework.Common.Utilities;
using HP.SupportFramework.HPSFReporting;
using HP.SupportFramework.Localization;
using BririDex.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Timer = System.Timers.Timer;

namespace BririDex.Views
{
    /// <summary>
    /// Interaction logic for WebBrowserWindow.xaml
    /// </summary>
    public partial class WebBrowserWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Returns the browser for the page now shown, so it switches to the thank-you browser once
        /// isThankYouPage is set on submit.
        /// </summary>
        public System.Windows.Forms.WebBrowser WebBrowser
        {
            get
            {
                return isThankYouPage ? wbMainThankYou : wbMain;
            }
        }

        private MainWindow _owner;
        private FrameworkElement _placementTarget;
        private ScaleTransform winScaleTransform;
        /// <summary>
        /// Static, so the spec loaded by one window is shared by every instance in the process.
        /// </summary>
        private static CFNPSSpecs _CFConfig;
        /// <summary>
        /// Set by a centring pass so that the next size/location change runs one more
        /// AdjustWidthHeight without recentring.
        /// </summary>
        private bool reResize;
        private System.Windows.Forms.HtmlDocument currentDoc;
        private System.Windows.Forms.HtmlDocument currentDocThankYou;
        private System.Windows.Forms.HtmlElement submitButton;
        private System.Windows.Forms.Timer watchTimer;
        private bool isThankYouPage = false;

        // ShowGARBENO set to true when wbMain_DocumentCompleted 
        private object instanceLock = new object();
        /// <summary>
        /// Read by the timeout timer on a pool thread and written on the UI thread, so it is only
        /// touched under instanceLock.
        /// </summary>
        private bool ShowGARBENO = false;

        // a timer to check whether GARBENO main page completed loading
        // if GARBENO is not completely loaded, GARBENO exits in 5 seconds
        private Timer jobTimer;

        #region UI binding

        private Visibility _thankYouVisible = Visibility.Collapsed;
        #endregion

        #region Constructor
        public WebBrowserWindow(FrameworkElement placementTarget)
        {

            // start a timer thread
            jobTimer = new Timer(5000);
            // System.Timers raises Elapsed on a thread-pool thread and, with the default
            // AutoReset, keeps firing every 5 s until disposed.
            jobTimer.Elapsed += new System.Timers.ElapsedEventHandler(jobTimer_Elapsed);
            jobTimer.Start();

            // set to zero to avoid flash
            this.Height = 0;
            this.Width = 0;

	          // Height and Width are zeroed before the XAML loads, so the window never paints at
	          // its designed size.
	          InitializeComponent();

            // give it access to info about it's placement and size
            _placementTarget = placementTarget;
          
            Window owner = Window.GetWindow(placementTarget);
            // Null if the host window is not a MainWindow; later code uses _owner without a check.
            _owner = owner as MainWindow;

            //handle moving/sizing of the main window, applies to:
            //  main window move via arrow keys (doesn't trigger SizeChanged event)
            //  main window resize trigerred by orientation change event during 800%scaling resolution change
            owner.LocationChanged += (e, u) => { OnSizeLocationChanged(); };

            // Window moves alone do not raise SizeChanged, so both events trigger the same
            // repositioning.
            _placementTarget.SizeChanged += (e, u) => { OnSizeLocationChanged(); };

            wbMain.Navigating += wbMain_Navigating;
            wbMain.DocumentCompleted += wbMain_DocumentCompleted;
            wbMain.IsWebBrowserContextMenuEnabled = false;
            wbMain.AllowWebBrowserDrop = false;

            wbMainThankYou.Navigating += wbMain_Navigating;
            wbMainThankYou.DocumentCompleted += wbMainThankYou_DocumentCompleted;
            wbMainThankYou.IsWebBrowserContextMenuEnabled = false;
            wbMainThankYou.AllowWebBrowserDrop = false;

            // If the owner is still hidden, attaching it and showing waits until it becomes
            // visible.
            if (owner.IsVisible)
            {
                winScaleTransform = (ScaleTransform)_owner.resourceWindow.FindName("ContentScaleTransform");

                Owner = owner;
                Show();
            }
            else
            {
                owner.IsVisibleChanged += (e, u) =>
                {
                    try
                    {
                        if (owner.IsVisible)
                        {
                            winScaleTransform = (ScaleTransform)_owner.resourceWindow.FindName("ContentScaleTransform");

                            Owner = owner;
                            Show();

                            // Exceptions here are swallowed so a failure while showing cannot
                            // escape the visibility event.
                            _owner.ShowWindowAsActive(false);
                        }
                    }
                    catch { }
                };


            }


            // The spec is loaded off the UI thread, so its network timeout cannot freeze the
            // window; UI work there must go through the Dispatcher.
            DataContext = this;
            Thread thread = new Thread(LoadHtml);
            thread.IsBackground = true;
            thread.Start();
        }
        #endregion

        /// <summary>
        /// Fires 5 s after construction; if the survey page has not completed by then, the whole
        /// process exits. Otherwise the timer disposes itself.
        /// </summary>
        private void jobTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            lock (instanceLock)
            {
                //if mainpage is not displayed yet, then exit
                if (ShowGARBENO == false)
                {
                    if (DebugLog.IsDebug)
                    {
                        DebugLog.LogDebugMessage("Timeout, GARBENO exit now");
                    }

                    if (DebugLog.IsDebug)
                    {
                        DebugLog.Flush(true);
                    }

                    // Environment.Exit ends the process from this pool thread without returning.
                    Environment.Exit(0);
                }

                // release a timer
                else
                {
                    if (jobTimer != null)
                    {
                        jobTimer.Dispose();
                        jobTimer = null;
                    }
                }
            }
        }

        #region Web Browser Events

        /// <summary>
        /// Shared by both browsers. Any URL outside the feedback base URL is cancelled, so links
        /// never load inside the control; a null Url is let through.
        /// </summary>
        void wbMain_Navigating(object sender, System.Windows.Forms.WebBrowserNavigatingEventArgs e)
        {
            //if the url does not contain our specific base url do not allow navigation to that page
            //this is to prevent the LO loading any new page after clicking the external urls. We need to navigate with an internal browser.
            //this is to avoid issues happening with HTML editing. 
            if (e.Url != null && !e.Url.AbsoluteUri.Contains(ServerUtil.CFBaseURL))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Sizes the owner to the page's scroll height plus window chrome, clamped to the work
        /// area. Example: body 600, owner 700, this 640, offset 20 gives 600 + 60 + 20 = 680.
        /// </summary>
        private void AdjustWidthHeight(bool setLocation = true)
        {
            try
            {
                double offsetY = isThankYouPage ? 10 : 20;

                // base on html height, extra margin 20 will make smooth HTML scroll bar
                // to make HTML size more conservative, add additional 20 margin
                double suitableHeight = currentDoc.Body.ScrollRectangle.Height + (_owner.Height - this.Height) + offsetY;
                // Width comes from the template, not from the page, and is only clamped to the
                // work area.
                double suitableWidth = _CFConfig.CurrentTemplate.Width;

                double workWidth = SystemParameters.WorkArea.Width;
                double workHeight = SystemParameters.WorkArea.Height;
                if (suitableWidth > workWidth)
                    suitableWidth = workWidth;

                if (suitableHeight > workHeight)
                    suitableHeight = workHeight;

                // Only a centring pass schedules a follow-up resize; the follow-up itself passes
                // false, so it cannot loop.
                if (setLocation)
                {
                    reResize = true;
                }

                _owner.Height = suitableHeight;
                _owner.Width = suitableWidth;

                //If it is chosen "english only"  but the SA is in non-english, re-enable the scroll bar again
                currentDoc.Body.SetAttribute("scroll", "auto");

                if (setLocation)
                {
                    // WorkingArea is in device pixels; M11 converts it to WPF units. At 150 % DPI,
                    // M11 is 1/1.5, so a 1920-pixel width gives 640 as the half-width.
                    PresentationSource source = PresentationSource.FromVisual(_owner);
                    System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle);
                    _owner.Left = screen.Bounds.X + (screen.WorkingArea.Width * source.CompositionTarget.TransformFromDevice.M11 / 2) - (_owner.ActualWidth / 2);
                    _owner.Top = screen.Bounds.Y + (screen.WorkingArea.Height * source.CompositionTarget.TransformFromDevice.M11 / 2) - (_owner.ActualHeight / 2);
                }
            }
            catch { }
        }

        /// <summary>
        /// Runs on a background thread. LoadSpec returns true on success; any failure, including
        /// an exception, ends in Environment.Exit.
        /// </summary>
        private void LoadHtml()
        {
            bool specLoaded = false;

            try
            {
                _CFConfig = new CFNPSSpecs();
                specLoaded = _CFConfig.LoadSpec();

                if (_CFConfig.EnglishOnly)
                {
                    // Case-insensitive compare; any UI language other than en-US exits when the
                    // spec is marked English only.
                    if (string.Compare(SupportAssistantCommon.UILanguage, "en-US", true) != 0)
                    {
                        if (DebugLog.IsDebug)
                        {
                            DebugLog.LogDebugMessage("English only, GARBENO exit now. Current UI language: " + SupportAssistantCommon.UILanguage);
                        }

                        if (DebugLog.IsDebug)
                        {
                            DebugLog.Flush(true);
                        }

                        Environment.Exit(0);
                    }
                }

                if (specLoaded)
                {
                    // load from web to delegate image asset query from local to web
                    // to avoid of missing image assets. 
                    if (DebugLog.IsDebug)
                    {
                        DebugLog.LogDebugMessage("Load spec xml without error");
                    }

                    // Both pages are started together so the thank-you page is already loaded when
                    // submit switches to it. URL shape: base URL + language + "/" + file.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        _owner.Visibility = Visibility.Visible;
                        this.wbMain.Navigate(ServerUtil.CFBaseURL + SupportAssistantCommon.UILanguage + @"/" + _CFConfig.CurrentTemplate.FileName);
                        this.wbMainThankYou.Navigate(ServerUtil.CFBaseURL + SupportAssistantCommon.UILanguage + @"/" + _CFConfig.CurrentTemplate.ClosurePage);
                    }));

                }

            }
            catch
            {
                // An exception counts as a failed load and falls through to the exit below.
                specLoaded = false;
            }

            if (!specLoaded)
            {
                // exit
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Fail to load GARBENO Spec, GARBENO exit now");
                }

                if (DebugLog.IsDebug)
                {
                    DebugLog.Flush(true);
                }

                Environment.Exit(0);
            }

        }

        public Visibility IsThankYouVisible
        {
            get
            {
                return _thankYouVisible;
            }
            set
            {
                _thankYouVisible = value;
                OnPropertyChanged("IsThankYouVisible");
            }
        }

        private Visibility _webBrowserVisible;
        public Visibility IsWebBrowserVisible
        {
            get
            {
                return _webBrowserVisible;
            }

            set
            {
                _webBrowserVisible = value;
                OnPropertyChanged("IsWebBrowserVisible");
            }

        }

        /// <summary>
        /// Fires more than once per page. Any exception exits the process. The finally block marks
        /// the page as shown and sizes the window.
        /// </summary>
        private void wbMain_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Enter into wbMain_DocumentCompleted");
                }

                // WebBrowser.Focus() no effect if window does not have focus, e.g. WithSurvey
                wbMain.Focus();

                currentDoc = wbMain.Document;
                currentDoc.Body.Focus();
                currentDoc.Body.KeyDown += this.Body_KeyDown;
                // Rewriting InnerHtml replaces the body's child nodes, so elements must be looked
                // up only after this line; the KeyDown handler sits on the body itself and
                // survives.
                currentDoc.Body.InnerHtml = currentDoc.Body.InnerHtml.Replace("%appTitle%", Translations.Instance.GetTranslationFromKey("GLB_MainWindow_WindowTitle"));

                System.Windows.Forms.HtmlElement privacyBtn = currentDoc.GetElementById(@"Privacy");

                // WebBrowser DocumentCompleted event is fired twice. This is a known issue and is exactly what we want. 
                // Page content is loaded into browser for the first time no matter whether bypassing cache or not,  this causes the first DocumentCompleted event is fired but DOM tree is not rendered. 
                // During the time we are invoking service to retrieve spec content and load the web browser content. 
                // The second DocumentCompleted event is fired in the moment DOM tree is completely rendered 
                // we can regard any operations shall be executed after the second DocCompleted event has no possibilities to revert by the rendering of DOM tree. 
                if (privacyBtn != null)
                {
                    privacyBtn.Click += this.privacyBtn_Click;
                }
                else
                {
                    if (DebugLog.IsDebug)
                    {
                        DebugLog.LogDebugMessage("WbMain_DocumentCompleted: Invalid html page");
                    }

                    if (DebugLog.IsDebug)
                    {
                        DebugLog.Flush(true);
                    }

                    // A page without a Privacy element is treated as invalid and ends the process.
                    Environment.Exit(0);
                }

                submitButton = currentDoc.GetElementById(_CFConfig.CurrentTemplate.SubmitButtonId);
                // Submit starts disabled; only item_Click enables it, once every required radio
                // group has a checked input.
                submitButton.Enabled = false;
                submitButton.Click += this.submitButton_Click;

                System.Windows.Forms.HtmlElementCollection inputElements = currentDoc.GetElementsByTagName("input");

                // Every input is matched against every group name; only inputs whose name is a
                // group key get the click handler.
                foreach (System.Windows.Forms.HtmlElement input in inputElements)
                {
                    foreach (string key in _CFConfig.CurrentTemplate.RadioGroups.Keys)
                    {
                        if (input.GetAttribute("name") == key)
                        {
                            input.Click += this.item_Click;
                        }
                    }

                }

                // Runs only once, so originalText keeps the %count% placeholder before the first
                // tick overwrites the label text.
                if (watchTimer == null)
                {
                    foreach (string text in _CFConfig.CurrentTemplate.TextGroups.Keys)
                    {
                        System.Windows.Forms.HtmlElement countLabel = currentDoc.GetElementById(_CFConfig.CurrentTemplate.TextGroups[text]);
                        countLabel.SetAttribute("originalText", countLabel.InnerText);
                    }

                    // similar as observer b'c of idea, create a timer for tracking content change of the input and textarea 
                    watchTimer = new System.Windows.Forms.Timer();
                    // The Windows Forms timer ticks on the UI thread, which lets the tick handler
                    // read the DOM directly.
                    watchTimer.Interval = 500;
                    watchTimer.Tick += watchTimer_Tick;
                    watchTimer.Enabled = true;
                }

            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("WbMain_DocumentCompleted: " + ex.Message);
                }

                if (DebugLog.IsDebug)
                {
                    DebugLog.Flush(true);
                }

                Environment.Exit(0);
            }
            finally
            {
                lock (instanceLock)
                {
                    ShowGARBENO = true;
                }

                _owner.ShowInTaskbar = true;
                _owner.ShowWindowAsActive(false);
                // A default size is set before measuring, because AdjustWidthHeight derives the
                // chrome from _owner.Height minus this.Height.
                _owner.Width = 690;
                _owner.Height = 400;
                AdjustWidthHeight(true);
            }


        }

        /// <summary>
        /// Thank-you page setup mirrors the survey page: a missing Privacy element or any exception
        /// exits the process.
        /// </summary>
        private void wbMainThankYou_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                currentDocThankYou = wbMainThankYou.Document;
                currentDocThankYou.Body.KeyDown += this.Body_KeyDown;
                currentDocThankYou.Body.InnerHtml = currentDocThankYou.Body.InnerHtml.Replace("%appTitle%", Translations.Instance.GetTranslationFromKey("GLB_MainWindow_WindowTitle"));

                System.Windows.Forms.HtmlElement privacyBtn = currentDocThankYou.GetElementById(@"Privacy");

                // WebBrowser DocumentCompleted event is fired twice. This is a known issue and is exactly what we want. 
                // Page content is loaded into browser for the first time no matter whether bypassing cache or not,  this causes the first DocumentCompleted event is fired but DOM tree is not rendered. 
                // During the time we are invoking service to retrieve spec content and load the web browser content. 
                // The second DocumentCompleted event is fired in the moment DOM tree is completely rendered 
                // we can regard any operations shall be executed after the second DocCompleted event has no possibilities to revert by the rendering of DOM tree. 
                if (privacyBtn != null)
                {
                    privacyBtn.Click += this.privacyBtn_Click;
                }
                else
                {
                    if (DebugLog.IsDebug)
                    {
                        DebugLog.LogDebugMessage("wbMainThankYou_DocumentCompleted: Invalid html page");
                    }

                    if (DebugLog.IsDebug)
                    {
                        DebugLog.Flush(true);
                    }

                    Environment.Exit(0);
                }

                // hide <p> element 
                currentDocThankYou.GetElementsByTagName("p")[3].InnerText = "";
            }
            catch (Exception ex)
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("wbMainThankYou_DocumentCompleted: " + ex.Message);
                }

                if (DebugLog.IsDebug)
                {
                    DebugLog.Flush(true);
                }

                Environment.Exit(0);
            }


        }

        private void privacyBtn_Click(object sender, System.Windows.Forms.HtmlElementEventArgs e)
        {
            // delegate to open privacy page in the browser, not the WebBrowser control in CFLite if set.
            SharedCommon.LaunchRedirector("hpprivacy");
        }

        /// <summary>
        /// Rewrites each counter from its saved template. Example: limit "500" and 120 typed
        /// characters gives 380. A missing element or a non-numeric limit throws, and the label is
        /// then left unchanged.
        /// </summary>
        private void watchTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                foreach (string text in _CFConfig.CurrentTemplate.TextGroups.Keys)
                {
                    // return textarea
                    System.Windows.Forms.HtmlElement input_displayed = currentDoc.GetElementById(text);

                    // Get label
                    System.Windows.Forms.HtmlElement count = currentDoc.GetElementById(_CFConfig.CurrentTemplate.TextGroups[text]);

                    count.InnerText = count.GetAttribute("originalText").Replace("%count%", (int.Parse(_CFConfig.CurrentTemplate.FeedbackLimit) - input_displayed.GetAttribute("value").Length).ToString());

                }


            }
            catch { }
        }

        // Esc or Alt+F4 to close GARBENO, F5 refresh of the WebBrowser.Body is suppressed
        private void Body_KeyDown(object sender, System.Windows.Forms.HtmlElementEventArgs e)
        {
            // Setting ReturnValue to false cancels the browser's own handling of this key.
            if (e.KeyPressedCode == (int)System.Windows.Forms.Keys.F5)
            {
                e.ReturnValue = false;
            }

            // Keys typed inside the HTML do not reach the WPF PreviewKeyDown, so Escape and Alt+F4
            // are checked here too.
            if ((Keyboard.IsKeyDown(Key.Escape) || ((Keyboard.Modifiers == ModifierKeys.Alt && e.KeyPressedCode == (int)System.Windows.Forms.Keys.F4))))
            {
                PreSendReport();
                Owner.Close();
            }
        }

        // generate qeury string
        private string GetQueryString()
        {
            // Every pair is prefixed with "&", so a non-empty result starts with "&". Values are
            // URL-encoded and keys are not. Example: "very good" becomes "&q1=very+good".
            string queryString = string.Empty;

            try
            {
                foreach (string key in _CFConfig.CurrentTemplate.RadioGroups.Keys)
                {
                    bool answered = false;
                    foreach (System.Windows.Forms.HtmlElement input in currentDoc.GetElementsByTagName("input"))
                    {
                        //find the "selected" input value in each RadioGroup
                        if (input.GetAttribute("name") == key && input.GetAttribute("checked") == "True")
                        {
                            queryString = queryString + "&" + key + "=" + HttpUtility.UrlEncode(input.GetAttribute("value"));
                            answered = true;
                        }
                    }

                    // An unanswered group still produces "&key=", so every group appears in the
                    // result.
                    if (!answered)
                    {
                        //this means that there's an optional RadioGroup that was not answered
                        queryString = queryString + "&" + key + "=";
                    }
                }

                foreach (string key in _CFConfig.CurrentTemplate.TextGroups.Keys)
                {
                    // return textarea
                    System.Windows.Forms.HtmlElement input_displayed = currentDoc.GetElementById(key);

                    // Any exception stops the building and returns the pairs collected so far.
                    queryString = queryString + "&" + key + "=" + HttpUtility.UrlEncode(input_displayed.GetAttribute("value"));
                }

            }
            catch
            {
            }
            return queryString;

        }

        /// <summary>
        /// Runs on every radio click. In RadioGroups, a value of false means the group is required.
        /// </summary>
        private void item_Click(object sender, System.Windows.Forms.HtmlElementEventArgs e)
        {
            //get selected radio values
            Dictionary<string, string> selectedValues = this.getRadioValues();

            bool foundAllReqFields = true;

            //traverse the dictionary with the required RadioGroups, look into the selectedValues dictionary and return true only if we find all the required keys in there
            foreach (string key in _CFConfig.CurrentTemplate.RadioGroups.Keys)
            {
                //key is the name of the RadioGroup
                if (_CFConfig.CurrentTemplate.RadioGroups[key] == false && !selectedValues.ContainsKey(key))
                {
                    //this radiogroup is required and the user has NOT selected it
                    foundAllReqFields = false;
                    break;
                }
            }

            submitButton.Enabled = foundAllReqFields;
        }

        /// <summary>
        /// NeedToSendReport is cleared so that a later close does not queue the report again.
        /// isThankYouPage and currentDoc must change before AdjustWidthHeight so that it measures
        /// the thank-you body with the smaller offset.
        /// </summary>
        private void submitButton_Click(object sender, System.Windows.Forms.HtmlElementEventArgs e)
        {
            Report.SubmitClicked = true;
            Report.DynamicQuery = GetQueryString();
            Report.NeedToSendReport = false;
            Report.PostIISLogAsyn();


            IsWebBrowserVisible = Visibility.Collapsed;
            IsThankYouVisible = Visibility.Visible;
            _owner.Height = 400;
            isThankYouPage = true;
            currentDoc = currentDocThankYou;
            _owner.ShowWindowAsActive(true);
            // false keeps the window where it is instead of recentring.
            AdjustWidthHeight(false);
        }

        /// <summary>
        /// Only when nothing was submitted and CIPOptin is "1": marks the report to be sent later,
        /// without sending it here.
        /// </summary>
        public void PreSendReport()
        {
            // exit if clicked submit before
            // allow update if there is CIP dataflow combine with the GARBENO
            if (Report.SubmitClicked == false && HPSFReporting.CIPOptin == "1")
            {
                try
                {
                    // prepare data but not send it
                    Report.SubmitClicked = false;
                    Report.NeedToSendReport = true;
                }
                catch { }
            }

        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Maps each group name to its checked value plus ";". Two checked inputs with the same
        /// name would make Add throw.
        /// </summary>
        private Dictionary<string, string> getRadioValues()
        {
            Dictionary<string, string> returnValues = new Dictionary<string, string>();

            System.Windows.Forms.HtmlElementCollection inputElements = currentDoc.GetElementsByTagName("input");

            foreach (System.Windows.Forms.HtmlElement input in inputElements)
            {
                foreach (string key in _CFConfig.CurrentTemplate.RadioGroups.Keys)
                {
                    if (input.GetAttribute("name") == key && input.GetAttribute("checked") == "True")
                    {
                        returnValues.Add(key, input.GetAttribute("value") + ";" );
                    }
                }
            }

            return returnValues;
        }
        #endregion
        #region Event handlers

        /// <summary>
        /// Moves this window over the placement target in device pixels. The scale is clamped to
        /// 0.6–1.5. The 77 * scale allowance is taken off the height for the header area.
        /// </summary>
        private void OnSizeLocationChanged()
        {
            try
            {
                double scale = winScaleTransform == null ? 1.0 : winScaleTransform.ScaleY;
                if (scale < 0.6)
                    scale = 0.6;
                if (scale > 1.5)
                    scale = 1.5;

                //wpf coordinate of the GARBENO internal in MainWindow
                Point ptWeb = _placementTarget.TranslatePoint(new Point(0, 0), _owner);

                //wpf size of the GARBENO internal in MainWindow, excluding WindowHeader, FindBox and Taskbar
                Point ptBrowser = _owner.WindowState == WindowState.Maximized ? new Point(_owner.ActualWidth - 5, _owner.ActualHeight - 77 * scale - 10) : new Point(_owner.ActualWidth - 20, _owner.ActualHeight - 77 * scale - 15);

                //take care of screen DPI resolution
                HwndSource source = (HwndSource)PresentationSource.FromVisual(_owner);
                HwndTarget target = source.CompositionTarget;
                // MoveWindow works in device pixels, so both WPF points are converted before use.
                ptWeb = target.TransformToDevice.Transform(ptWeb);
                ptBrowser = target.TransformToDevice.Transform(ptBrowser);

                //nativeC coordinate of the GARBENO internal top-left corner
                Win32.POINT t = new Win32.POINT(ptWeb);
                Win32.ClientToScreen(source.Handle, ref t);

                //nativeC GARBENO internal size
                Win32.POINT s = new Win32.POINT(ptBrowser);

                //resize and move the GARBENO window based on some cal values
                Win32.MoveWindow(((HwndSource)PresentationSource.FromVisual(this)).Handle, t.X, t.Y, s.X, s.Y, true);

                // Runs once after a centring pass. If the window height no longer matches the page
                // scroll height, it resizes again without recentring.
                if (reResize)
                {
                    if (this.Height != currentDoc.Body.ScrollRectangle.Height)
                    {
                        reResize = false;
                        AdjustWidthHeight(false);
                    }
                }
            }
            catch { }

        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //set keydown "Esc" or "Alt+F4" to close GARBENO
            if ((Keyboard.IsKeyDown(Key.Escape) || ((Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.F4))))
            {
                PreSendReport();
                Owner.Close();
            }
        }
        #endregion
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // ReSharper disable once JoinNullCheckWithUsage
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
