using System.Windows.Controls;

namespace BririDex.Views.Overlays
{
    /// <summary>
    /// Interaction logic for PrivacyOverlay.xaml
    /// </summary>
    public partial class PrivacyOverlay : UserControl
    {
        /// <summary>
        /// The view is an empty grid; the constructor only loads its markup.
        /// </summary>
        public PrivacyOverlay()
        {
            InitializeComponent();
        }
    }
}
