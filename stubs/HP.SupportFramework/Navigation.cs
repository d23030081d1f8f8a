// Stand-in for the maker's support framework, which can't be had: the navigator that tells the
// main window which page and overlay to show.
using System;
using System.Windows.Controls;

namespace HP.SupportFramework.UI.Navigation
{
    /// <summary>
    /// Raises its static events with the new content or the boxed flag as the sender.
    /// </summary>
    public static class Navigator
    {
        public static event EventHandler NavigationUpdated;
        public static event EventHandler OverlayVisibilityChanged;
        public static event EventHandler OverlayContentChanged;

        /// <summary>
        /// Shows the control as the page; this stand-in keeps no history, so the flag is not used.
        /// </summary>
        public static void NavigateToUserControl(UserControl control, bool addToHistory)
        {
            EventHandler handler = NavigationUpdated;
            if (handler != null)
            {
                handler(control, EventArgs.Empty);
            }
        }

        public static void SetOverlayVisibility(bool visible)
        {
            EventHandler handler = OverlayVisibilityChanged;
            if (handler != null)
            {
                handler(visible, EventArgs.Empty);
            }
        }
    }
}
