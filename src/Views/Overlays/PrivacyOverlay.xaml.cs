/*
 * Hosts the privacy overlay view, giving it a new PrivacyOverlayVM as its data context before the
 * markup loads.
 */
using System.Windows.Controls;
using BririDex.Model;

namespace BririDex.Views.Overlays
{
    /// <summary>
    /// Interaction logic for PrivacyOverlay.xaml
    /// </summary>
    public partial class PrivacyOverlay : UserControl
    {
        public PrivacyOverlay()
        {
            DataContext = new PrivacyOverlayVM();
            InitializeComponent();
        }
    }
}
