/*
 * Backs the privacy overlay with a localized title, statement, link text and acknowledgment
 * caption, each loaded on first read, plus three commands. The close command asks the Navigator to
 * hide the overlay. The link command calls ShowOnlinePrivacy on a new CfProcessing, as the
 * feedback screen does.
 */
using System;
using System.Windows;
using System.Windows.Input;
using HP.SupportFramework.UI.Navigation;
using HP.SupportFramework.UI.ViewModel;
using HP.SupportFramework.Localization;
using BririDex.Views.Overlays;


namespace BririDex.Model
{
    class PrivacyOverlayVM : ViewModelBase
    {
        private bool _privacyVisibility;
        private string _privacyOverylayTitle;
        private string _cfPrivacyStatement;

        public PrivacyOverlayVM()
        {
            HandleClosePrivacyWindow = new RelayCommand(param => this.ClosePrivacyWindow(param));
            AppBackHome = new RelayCommand(param => this.ReturnToHome(param));
            PrivacyLinkBtn = new RelayCommand(param => this.LinkToOnlinePrivacy(param));
        }
        public ICommand PrivacyLinkBtn { get; set; }
        public ICommand HandleClosePrivacyWindow { get; set; }
        public ICommand AppBackHome { get; set; }

        public void ReturnToHome(object sender)
        {
        }
        private void ClosePrivacyWindow(object obj)
        {
            // Hides the overlay through the Navigator first and then clears the local flag. The
            // flag changes without a notification, and PrivacyVisibility has no setter.
            Navigator.SetOverlayVisibility(false);
            _privacyVisibility = false;
        }
        public bool PrivacyVisibility
        {
            get
            {
                return _privacyVisibility;
            }
        }

        public string PrivacyOverylayTitle
        {
            get
            {
                if (_privacyOverylayTitle == null)
                {
                    // Uses the same key as the feedback screen's Privacy caption.
                    _privacyOverylayTitle = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_privacy_title");
                }
                return _privacyOverylayTitle;
            }
            set
            {
                _privacyOverylayTitle = value;
                OnPropertyChanged("PrivacyOverylayTitle");
            }
        }

        private void LinkToOnlinePrivacy(object obj)
        {
            CfProcessing cfProcessing = new CfProcessing();
            cfProcessing.ShowOnlinePrivacy();
        }

        public string PrivacyStatement
        {
            get
            {
                // Differs from the feedback screen's version: a blank line follows the heading and
                // the bullets are indented two spaces. Every line still ends in CRLF, and the
                // block is built only while the field is null.
                if (_privacyStatement == null)
                {
                    _privacyStatement = Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_privacy_statement_1") + "\r\n\r\n";
                    _privacyStatement += "  ♦  " + Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_privacy_statement_2") + "\r\n";
                    _privacyStatement += "  ♦  " + Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_privacy_statement_3") + "\r\n";
                    _privacyStatement += "  ♦  " + Translations.Instance.GetTranslationFromKey("Cust_Fbck_loc_privacy_statement_4") + "\r\n";
                }
                return _privacyStatement;
            }
            set
            {
                _privacyStatement = value;
                OnPropertyChanged("PrivacyStatement");
            }
        }

        /// <summary>
        /// Declared after the property that uses it; field order has no effect, and null means not
        /// loaded yet.
        /// </summary>
        private string _privacyStatement;
        private string _privacyLinkText;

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


        private string _ok;
        public string OK
        {
            get
            {
                // Uses IsNullOrEmpty instead of a null check, so an empty string is also replaced.
                // For example, setting OK to "" and then reading it returns the GLB_Acknowledgment
                // text.
                if (String.IsNullOrEmpty(_ok))
                {
                    _ok = Translations.Instance.GetTranslationFromKey("GLB_Acknowledgment");
                }
                return _ok;
            }
            set
            {
                _ok = value;
                OnPropertyChanged("OK");
            }
        }

    }
}
