/*
 * Drives the main window's content area and an overlay layer, both chosen through the Navigator.
 * The constructor subscribes to three Navigator events. Their handlers copy the control or the
 * visibility flag carried in the event sender into AppContent, OverlayContent and
 * IsOverLayVisible. Before any event arrives, the page defaults to a new CustomerFeedback and the
 * overlay to a new PrivacyOverlay, kept Hidden. The CloseApp command may flag a report for sending
 * and then shuts the application down.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using HP.SupportFramework.UI.Navigation;
using HP.SupportFramework.UI.ViewModel;
using HP.SupportFramework.Localization;
using HP.SupportFramework.HPSFReporting;
using BririDex.Views;
using BririDex.Views.Controls;
using BririDex.Views.Overlays;


namespace BririDex.Model
{
    class MainWindowVM : ViewModelBase
    {
        /// <summary>
        /// The subscriptions are made per instance, so each MainWindowVM that is created adds its
        /// own handlers to the Navigator events.
        /// </summary>
        public MainWindowVM()
        {
            DispAboutCommand = new RelayCommand(param => this.HandlePrivacyCommand(param));
            AppBackHome = new RelayCommand(param => this.ReturnToHome(param));
            Navigator.NavigationUpdated += new EventHandler(HandleNavigationEvent);
            Navigator.OverlayVisibilityChanged += new EventHandler(HandleOverlayVisibilityChanged);
            HP.SupportFramework.UI.Navigation.Navigator.OverlayContentChanged += new EventHandler(HandleOverlayContentChanged);
        }

        public ICommand DispAboutCommand { get; set; }
        public ICommand CustomerFeedbackCommand { get; set; }
        public ICommand AppBackHome { get; set; }


        public void ReturnToHome(object sender)
        {
            // Hands a new CustomerFeedback to the Navigator; within this class, AppContent changes
            // only when NavigationUpdated reaches HandleNavigationEvent.
            Navigator.NavigateToUserControl(new CustomerFeedback(), true);
        }

        void HandleOverlayContentChanged(object sender, EventArgs args)
        {
            // Events whose sender is not a UserControl are ignored, leaving the current overlay in
            // place.
            if (sender is UserControl)
            {
                OverlayContent = (UserControl)sender;
            }
        }
        void HandleOverlayVisibilityChanged(object sender, EventArgs args)
        {
            // The sender carries the new state as a boxed bool, and any other sender is ignored.
            // Hiding uses Collapsed, which, unlike the initial Hidden, frees the overlay's layout
            // space.
            if (sender is Boolean)
            {
                if ((Boolean)sender == true)
                {
                    IsOverLayVisible = Visibility.Visible;
                }
                else
                {
                    IsOverLayVisible = Visibility.Collapsed;
                    
                }
            }
        }
        public void HandlePrivacyCommand(object sender)
        {
            // Shows the overlay with whatever OverlayContent holds at that moment: a
            // PrivacyOverlay unless an overlay event has supplied another control.
            Navigator.SetOverlayVisibility(true);
        }

        RelayCommand _closeCommand;
        public RelayCommand CloseApp
        {
            get
            {
                // Created on first read and reused afterwards, so every binding gets the same
                // command instance.
                if (_closeCommand == null)
                    _closeCommand = new RelayCommand(param => this.HandleAppExit());
                return _closeCommand;
            }
        }

        private void HandleAppExit()
        {
            // With the opt-in value "1", the report is marked as needing to be sent before
            // shutdown; any other value, null included, shuts down without touching Report.
            if (HPSFReporting.CIPOptin == "1")
            {
                Report.SubmitClicked = false;
                Report.NeedToSendReport = true;
            }
            Application.Current.Shutdown();
        }
        

        public void HandleNavigationEvent(object sender, EventArgs args)
        {

            // Unlike the overlay handler, this casts directly, so a sender that is not a
            // UserControl throws InvalidCastException. A null sender passes the cast, and the next
            // read of AppContent then builds a fresh CustomerFeedback.
            AppContent = (UserControl)sender;
        }

        private string _resourceTitle = null;
        private string _feedbackText = null;
        public string FeedbackText
        {
            get
            {
                if (_feedbackText == null)
                {
                    _feedbackText = Translations.Instance.GetTranslationFromKey("GLB_Feedback");
                }
                return _feedbackText;
            }
            set
            {
                _feedbackText = value;
                OnPropertyChanged("FeedbackText");
            }
        }
        public string ResourceTitle
        {
            get
            {
                if (_resourceTitle == null)
                {
                    _resourceTitle = Translations.Instance.GetTranslationFromKey("FDK_Title");
                }
                return _resourceTitle;
            }
            set
            {
                _resourceTitle = value;
                OnPropertyChanged("ResourceTitle");
            }
        }

        /// <summary>
        /// Stays Hidden until the first visibility event arrives.
        /// </summary>
        private Visibility _overlayvisible = System.Windows.Visibility.Hidden;
        public Visibility IsOverLayVisible
        {
            get
            {
                return _overlayvisible;
            }
            set
            {
                _overlayvisible = value;
                OnPropertyChanged("IsOverLayVisible");
            }
        }

        private UserControl _currentusercontrol;
        public UserControl AppContent
        {
            get
            {
                if (_currentusercontrol == null)
                {
                    _currentusercontrol = new CustomerFeedback();
                }
                return _currentusercontrol;
            }

            set
            {
                _currentusercontrol = value;
                OnPropertyChanged("AppContent");
            }
        }

        private UserControl _currentoverlaycontrol;
        public UserControl OverlayContent
        {
            get
            {
                if (_currentoverlaycontrol == null)
                {
                    _currentoverlaycontrol = new PrivacyOverlay();
                }
                return _currentoverlaycontrol;
            }
            
            set
            {
                _currentoverlaycontrol = value;
                OnPropertyChanged("OverlayContent");
            }
        }
    }
}
