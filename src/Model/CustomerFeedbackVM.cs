/*
 * Backs the customer feedback screen with localized captions, seven mutually exclusive radio
 * options, a free comment box and the commands behind its buttons. Most caption getters load a
 * translation on first read and cache it in a field. Several getters then replace that text on
 * every read when FeedbackType2 is "3" or "4", or, for OptionYes1, when the application's saved
 * FeedbackType is "4". Checking any radio option clears the other six and enables submission.
 * Submit, the saved-data view and the online privacy link each create a new CfProcessing and hand
 * the work to it, passing this view model where the data is needed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Web;

using Microsoft.Win32;
using System.Management;


using HP.SupportFramework.UI.Navigation;
using HP.SupportFramework.UI.ViewModel;
using HP.SupportFramework.Localization;
using BririDex.Model;


namespace BririDex.Model
{
    /// <summary>
    /// OnPropertyChanged comes from ViewModelBase, and every notification here passes the property
    /// name as a string literal, so renaming a property means changing that string as well.
    /// </summary>
    public class CustomerFeedbackVM : ViewModelBase
    {
        /// <summary>
        /// Each lambda forwards the binding's command parameter to a handler, and none of the
        /// handlers reads it, so any parameter or none works.
        /// </summary>
        public CustomerFeedbackVM()
        {
            CloseBtn = new RelayCommand(param => this.CloseApp(param));
            CloseLinkBtn = new RelayCommand(param => this.ClosePrivacyWindow(param));
            LinkBtn = new RelayCommand(param => this.ShowPrivacyWindow(param));
            PrivacyLinkBtn = new RelayCommand(param => this.LinkToOnlinePrivacy(param));
            SubmitBtn = new RelayCommand(param => this.SubmitInput(param));
            ShowTempDataCommand = new RelayCommand(param => this.ShowTempDataProc(param));
        }
        /*********************************************************************************************/
        #region Variables declaration
        /*********************************************************************************************/
        public ICommand IclickCommand { get; set; }
        public ICommand Ivisibility { get; set; }
        public ICommand CloseLinkBtn { get; set; }
        public ICommand CloseBtn { get; set; }
        public ICommand LinkBtn { get; set; }
        public ICommand PrivacyLinkBtn { get; set; }
        public ICommand SubmitBtn { get; set; }
        public ICommand ShowTempDataCommand { get; set; }

       
        /// <summary>
        /// Written only by ClosePrivacyWindow and ShowPrivacyWindow, which change it directly and
        /// then raise the "PrivacyVisibility" notification themselves.
        /// </summary>
        private bool _privacyVisibility;
        /// <summary>
        /// While this is null, no caption getter switches to a type-specific text.
        /// </summary>
        private string _feedbackType2 = null; //set to default
        private bool _radioButtonVisibility = true;
        private string _helpful = null;
        private string _yes = null;
        /// <summary>
        /// Starts false, so Submit stays disabled until a radio option is checked; the radio
        /// setters only ever set it to true.
        /// </summary>
        private bool _isSubmitEnabled = false;
        private string _optionYes1 = null;
        private bool _radioYes1IsCheck = false;
        private string _optionYes2 = null;
        private bool _radioYes2IsCheck = false;
        private string _no = null;
        private string _optionNo1 = null;
        private bool _radioNo1IsCheck = false;
        private string _optionNo2 = null;
        private bool _radioNo2IsCheck = false;
        private string _optionNo3 = null;
        private bool _radioNo3IsCheck = false;
        private string _optionNo4 = null;
        private bool _radioNo4IsCheck = false;
        private string _optionNo5 = null;
        private bool _radioNo5IsCheck = false;
        private string _moreText = null;
        private string _feedbackText = null;
        private string _feedbackText2 = null;
        /// <summary>
        /// Holds a visibility name as text, "Hidden" at start, which ShowPrivacy passes through
        /// unchanged.
        /// </summary>
        private string _showPrivacy = "Hidden";
        /// <summary>
        /// Starts empty rather than null, so readers of CommentsText get "" when the user types
        /// nothing.
        /// </summary>
        private string _commentsText = "";
        private string _privacy = null;
        private string _privacyStatement = null;
        private string _privacyLinkText = null;
        private string _sendFeedback = null;


        /*********************************************************************************************/
        #endregion Variables declaration
        /*********************************************************************************************/

        /*********************************************************************************************/
        #region Screen Events
        /*********************************************************************************************/
        public void ClosePrivacyWindow(object obj)
        {
            // The field is changed before the notification so that listeners re-reading the value
            // see false; the Navigator call then hides the shared overlay layer.
            _privacyVisibility = false;
            OnPropertyChanged("PrivacyVisibility");
            HP.SupportFramework.UI.Navigation.Navigator.SetOverlayVisibility(false);
        }
        private void ShowPrivacyWindow(object obj)
        {
            // Mirror of ClosePrivacyWindow: the flag, the notification and the overlay all switch
            // to shown, in the same order.
            _privacyVisibility = true;
            OnPropertyChanged("PrivacyVisibility");
            HP.SupportFramework.UI.Navigation.Navigator.SetOverlayVisibility(true);
        }
        private void LinkToOnlinePrivacy(object obj)
        {
            // A fresh CfProcessing is created on each click, so no processing state is carried
            // over between clicks here.
            CfProcessing cfProcessing = new CfProcessing();
            cfProcessing.ShowOnlinePrivacy();
        }
        private void ShowTempDataProc(object obj)
        {
            CfProcessing cfProcessing = new CfProcessing();
            // Hands this whole view model, with its current selections and comment, to
            // CfProcessing rather than copying the values out.
            cfProcessing.ShowTempSave(this);
        }
        private void CloseApp(object obj)
        {
            // Ends the process at once with exit code 0; unlike the CloseApp command in
            // MainWindowVM, this path sets no report flags before exiting.
            Environment.Exit(0);
        }
        private void SubmitInput(object obj)
        {
            CfProcessing cfProcessing = new CfProcessing();
            // Submission also goes through a new CfProcessing, which receives the view model
            // itself, so the radio states and CommentsText at click time are what it gets.
            cfProcessing.SendInputData(this);
        }

        public string HelpfulText
        {
            get
            {
                // The default heading loads only when nothing is cached, and the type check below
                // may overwrite the cache on every read.
                if (_helpful == null)
                {
                    _helpful = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_heading");
                }
                if (FeedbackType2 != null)
                {
                    // Example: with FeedbackType2 "3", every read returns the
                    // Cust_Fbck_loc_heading_HPGen text, even right after the setter stored a
                    // different string; with "1" or null, the cached or set text comes back
                    // unchanged.
                    if (FeedbackType2 == "3")
                    {
                        _helpful = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_heading_HPGen");
                    }
                    else if (FeedbackType2 == "4")
                    {
                        _helpful = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_heading_BNBGen");
                    }
                }
                return _helpful;
            }
            set
            {
                _helpful = value;
                OnPropertyChanged("HelpfulText");
            }
        }
        public string ShowPrivacy
        {
            get
            {
                return _showPrivacy;
            }
            set
            {
                _showPrivacy = value;
                OnPropertyChanged("ShowPrivacy");
            }
        }

        public string Yes
        {
            get
            {
                // Same lazy pattern as the other captions: a null field means not loaded yet, so
                // setting a caption to null makes its next read reload the translation.
                if (_yes == null)
                {
                    _yes = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_yes");
                }
                return _yes;
            }
            set
            {
                _yes = value;
                OnPropertyChanged("Yes");
            }
        }

        public bool IsSubmitEnabled
        {
            get
            {
                return _isSubmitEnabled;
            }
            set
            {
                // Set to true by every radio setter when it checks an option; nothing in this
                // class sets it back to false, so unchecking an option leaves Submit enabled.
                _isSubmitEnabled = value;
                OnPropertyChanged("IsSubmitEnabled");
            }
        }

        /// <summary>
        /// Reports the checked option, "yes" or "no"; with nothing checked the option is left blank.
        /// </summary>
        public string TextValue
        {
            get
            {
                // Since the setters keep at most one option checked, the order of these checks
                // does not change which text is picked.
                string selectedOption = null;
                if (RadioYes1IsCheck == true)
                    selectedOption = OptionYes1;
                else if (RadioYes2IsCheck == true)
                    selectedOption = OptionYes2;
                else if (RadioNo1IsCheck == true)
                    selectedOption = OptionNo1;
                else if (RadioNo2IsCheck == true)
                    selectedOption = OptionNo2;
                else if (RadioNo3IsCheck == true)
                    selectedOption = OptionNo3;
                else if (RadioNo4IsCheck == true)
                    selectedOption = OptionNo4;
                else if (RadioNo5IsCheck == true)
                    selectedOption = OptionNo5;
                // Example: with RadioNo2IsCheck true this yields "You have selected " followed by
                // OptionNo2's text; a null option is formatted as an empty string.
                return string.Format("You have selected {0}", selectedOption);
            }
        }

        public string OptionYes1
        {
            get
            {
                // The saved type "4" swaps in its own text on every read, the first one included.
                if (_optionYes1 == null)
                {
                    _optionYes1 = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_fine_as_is");
                }
                // Reads FeedbackType from the running App's saveData instead of this view model's
                // FeedbackType2, so the two can differ; the "as" cast gives null, and this line
                // throws, if Application.Current is not an App.
                if ((App.Current as App).saveData.FeedbackType == "4")
                {
                    _optionYes1 = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_fine_as_is_BNBGen");
                    return _optionYes1;
                }
                return _optionYes1;
            }
            set
            {
                _optionYes1 = value;
                OnPropertyChanged("OptionYes1");
            }
        }

        public bool RadioYes1IsCheck
        {
            get
            {
                return _radioYes1IsCheck;
            }
            set
            {
                // Notifies TextValue as well because its text depends on which option is checked.
                _radioYes1IsCheck = value;
                OnPropertyChanged("RadioYes1IsCheck");
                OnPropertyChanged("TextValue");
                // Only checking clears the others, and each cleared setter receives false, so it
                // just notifies and does not recurse further. One click therefore raises TextValue
                // seven times: once here and once for each of the six cleared options.
                if (value == true)
                {
                    IsSubmitEnabled = true;
                    RadioYes2IsCheck = false;

                    RadioNo1IsCheck = false;
                    RadioNo2IsCheck = false;
                    RadioNo3IsCheck = false;
                    RadioNo4IsCheck = false;
                    RadioNo5IsCheck = false;
                }
            }
        }

        public string OptionYes2
        {
            get
            {
                // Has no type-specific variant, so this option reads the same for every feedback
                // type.
                if (_optionYes2 == null)
                {
                    _optionYes2 = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_could_be_better");
                }
                return _optionYes2;
            }
            set
            {
                _optionYes2 = value;
                OnPropertyChanged("OptionYes2");
            }
        }
        public bool RadioYes2IsCheck
        {
            get
            {
                return _radioYes2IsCheck;
            }
            set
            {
                _radioYes2IsCheck = value;
                OnPropertyChanged("RadioYes2IsCheck");
                OnPropertyChanged("TextValue");
                if (value == true)
                {
                    // Same exclusive-selection rule as RadioYes1IsCheck, clearing every option
                    // except Yes2.
                    IsSubmitEnabled = true;
                    RadioYes1IsCheck = false;

                    RadioNo1IsCheck = false;
                    RadioNo2IsCheck = false;
                    RadioNo3IsCheck = false;
                    RadioNo4IsCheck = false;
                    RadioNo5IsCheck = false;
                    IsSubmitEnabled = true;
                }
            }
        }

        public string No
        {
            get
            {
                if (_no == null)
                {
                    _no = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_no");
                }
                return _no;
            }
            set
            {
                _no = value;
                OnPropertyChanged("No");
            }
        }
        public string OptionNo1
        {
            get
            {
                if (_optionNo1 == null)
                {
                    _optionNo1 = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_not_expected");
                }
                // Only type "4" swaps the text here; unlike HelpfulText, type "3" keeps the
                // default option text.
                if (FeedbackType2 != null)
                {
                    if (FeedbackType2 == "4")
                    {
                        _optionNo1 = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_not_expected_BNBGen");
                    }
                }
                return _optionNo1;
            }
            set
            {
                _optionNo1 = value;
                OnPropertyChanged("OptionNo1");
            }
        }

        public bool RadioNo1IsCheck
        {
            get
            {
                return _radioNo1IsCheck;
            }
            set
            {
                _radioNo1IsCheck = value;
                OnPropertyChanged("RadioNo1IsCheck");
                OnPropertyChanged("TextValue");
                // Checking No1 clears both yes options and No2 to No5.
                if (value == true)
                {
                    IsSubmitEnabled = true;
                    RadioYes1IsCheck = false;
                    RadioYes2IsCheck = false;

                    RadioNo2IsCheck = false;
                    RadioNo3IsCheck = false;
                    RadioNo4IsCheck = false;
                    RadioNo5IsCheck = false;
                }
            }
        }

        public string OptionNo2
        {
            get
            {
                if (_optionNo2 == null)
                {
                    _optionNo2 = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_information_missing");
                }
                // Same rule as OptionNo1: only type "4" replaces the cached text, and it does so
                // on each read.
                if (FeedbackType2 != null)
                {
                    if (FeedbackType2 == "4")
                    {
                        _optionNo2 = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_information_missing_BNBGen");
                    }
                }
                return _optionNo2;
            }

            set
            {
                _optionNo2 = value;
                OnPropertyChanged("OptionNo2");
            }
        }

        public bool RadioNo2IsCheck
        {
            get
            {
                return _radioNo2IsCheck;
            }
            set
            {
                _radioNo2IsCheck = value;
                OnPropertyChanged("RadioNo2IsCheck");
                OnPropertyChanged("TextValue");
                // Checking No2 clears every other option and leaves Submit enabled.
                if (value == true)
                {
                    IsSubmitEnabled = true;
                    RadioYes1IsCheck = false;
                    RadioYes2IsCheck = false;

                    RadioNo1IsCheck = false;
                    RadioNo3IsCheck = false;
                    RadioNo4IsCheck = false;
                    RadioNo5IsCheck = false;
                }
            }
        }

        public string OptionNo3
        {
            get
            {
                if (_optionNo3 == null)
                {
                    _optionNo3 = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_step_didnot_work");
                }
                // Type "4" swaps in the _BNBGen text on each read; any other value or null keeps
                // the default.
                if (FeedbackType2 != null)
                {
                    if (FeedbackType2 == "4")
                    {
                        _optionNo3 = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_step_didnot_work_BNBGen");
                    }
                }
                return _optionNo3;
            }
            set
            {
                _optionNo3 = value;
                OnPropertyChanged("OptionNo3");
            }
        }

        public bool RadioNo3IsCheck
        {
            get
            {
                return _radioNo3IsCheck;
            }
            set
            {
                _radioNo3IsCheck = value;
                OnPropertyChanged("RadioNo3IsCheck");
                OnPropertyChanged("TextValue");
                // Checking No3 clears the two yes options and the other four no options.
                if (value == true)
                {
                    IsSubmitEnabled = true;
                    RadioYes1IsCheck = false;
                    RadioYes2IsCheck = false;

                    RadioNo1IsCheck = false;
                    RadioNo2IsCheck = false;
                    RadioNo4IsCheck = false;
                    RadioNo5IsCheck = false;
                }
            }
        }
        public string OptionNo4
        {
            get
            {
                if (_optionNo4 == null)
                {
                    _optionNo4 = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_hard_to_understand");
                }
                // Same type "4" substitution as OptionNo1 to OptionNo3.
                if (FeedbackType2 != null)
                {
                    if (FeedbackType2 == "4")
                    {
                        _optionNo4 = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_hard_to_understand_BNBGen");
                    }
                }
                return _optionNo4;
            }
            set
            {
                _optionNo4 = value;
                OnPropertyChanged("OptionNo4");
            }
        }

        public bool RadioNo4IsCheck
        {
            get
            {
                return _radioNo4IsCheck;
            }
            set
            {
                _radioNo4IsCheck = value;
                OnPropertyChanged("RadioNo4IsCheck");
                OnPropertyChanged("TextValue");
                // Checking No4 clears all the other options.
                if (value == true)
                {
                    IsSubmitEnabled = true;
                    RadioYes1IsCheck = false;
                    RadioYes2IsCheck = false;

                    RadioNo1IsCheck = false;
                    RadioNo2IsCheck = false;
                    RadioNo3IsCheck = false;
                    RadioNo5IsCheck = false;
                }
            }
        }

        public string OptionNo5
        {
            get
            {
                // Like OptionYes2, this option has no type-specific variant.
                if (_optionNo5 == null)
                {
                    _optionNo5 = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_other");
                }
                return _optionNo5;
            }
            set
            {
                _optionNo5 = value;
                OnPropertyChanged("OptionNo5");
            }
        }
        public bool RadioNo5IsCheck
        {
            get
            {
                return _radioNo5IsCheck;
            }
            set
            {
                _radioNo5IsCheck = value;
                OnPropertyChanged("RadioNo5IsCheck");
                OnPropertyChanged("TextValue");
                // Checking No5 clears the other six options; it follows the same rule as the rest.
                if (value == true)
                {
                    IsSubmitEnabled = true;
                    RadioYes1IsCheck = false;
                    RadioYes2IsCheck = false;

                    RadioNo1IsCheck = false;
                    RadioNo2IsCheck = false;
                    RadioNo3IsCheck = false;
                    RadioNo4IsCheck = false;
                }
            }
        }

        public string MoreText
        {
            get
            {
                if (_moreText == null)
                {
                    _moreText = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_tell_us_more");
                }
                return _moreText;
            }
            set
            {
                _moreText = value;
                OnPropertyChanged("MoreText");
            }
        }

        public string FeedbackText
        {
            get
            {
                if (_feedbackText == null)
                {
                    _feedbackText = Translations.Instance.GetTranslationFromKey("FDK_TellUser");
                }
                return _feedbackText;
            }
            set
            {
                _feedbackText = value;
                OnPropertyChanged("FeedbackText");
            }
        }

        public string FeedbackText2
        {
            get
            {
                if (_feedbackText2 == null)
                {
                    _feedbackText2 = Translations.Instance.GetTranslationFromKey("FDK_Contact");
                }
                return _feedbackText2;
            }
            set
            {
                _feedbackText2 = value;
                OnPropertyChanged("FeedbackText2");
            }
        }

        public string CommentsText
        {
            get
            {
                return _commentsText;
            }
            set
            {
                // Stores the user's text exactly as bound; no trimming or length limit is applied
                // here.
                _commentsText = value;
                OnPropertyChanged("CommentsText");
            }
        }

        public string Privacy
        {
            get
            {
                if (_privacy == null)
                {
                    _privacy = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_privacy_title");
                }
                return _privacy;

            }
            set
            {
                _privacy = value;
                OnPropertyChanged("Privacy");
            }
        }

        public string PrivacyStatement
        {
            get
            {
                // Built once: the heading line, then statements 2 to 4, each indented four spaces
                // and marked with a diamond. Every line, the last included, ends in CRLF. Setting
                // the property replaces the whole block, and setting it to null rebuilds the block
                // on the next read.
                if (_privacyStatement == null)
                {
                    _privacyStatement = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_privacy_statement_1") + "\r\n";
                    _privacyStatement += "    ♦  " + Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_privacy_statement_2") + "\r\n";
                    _privacyStatement += "    ♦  " + Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_privacy_statement_3") + "\r\n";
                    _privacyStatement += "    ♦  " + Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_privacy_statement_4") + "\r\n";
                }
                return _privacyStatement;
            }
            set
            {
                _privacyStatement = value;
                OnPropertyChanged("PrivacyStatement");
            }
        }

        public string PrivacyLinkText
        {
            get
            {
                if (_privacyLinkText == null)
                {
                    _privacyLinkText = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_online_privacy_link_text");
                }
                return _privacyLinkText;
            }
            set
            {
                _privacyLinkText = value;
                OnPropertyChanged("PrivacyLinkText");
            }
        }

        public string SendFeedback
        {
            get
            {
                if (_sendFeedback == null)
                {
                    _sendFeedback = Translations.Instance.GetTranslationFromKey("FDK_SendFeedback");
                }
                return _sendFeedback;
            }
            set
            {
                _sendFeedback = value;
                OnPropertyChanged("SendFeedback");
            }
        }

        public string FeedbackType2
        {
            get
            {
                return _feedbackType2;
            }
            set
            {
                // Raises no change notification, so captions already shown that depend on it
                // (HelpfulText and OptionNo1 to OptionNo4) keep their old text until something
                // else notifies them.
                _feedbackType2 = value;
            }
        }

        public bool RadioButtonVisibility
        {
            get
            {
                return _radioButtonVisibility;
            }
            set
            {
                // Starts true, and this setter also raises no change notification.
                _radioButtonVisibility = value;
            }
        }
        /*********************************************************************************************/
        #endregion Screen Events
        /*********************************************************************************************/

    }
}
