using System.Windows.Controls;

namespace BririDex.Views.Controls
{
    /// <summary>
    /// Interaction logic for CustomerFeedback.xaml
    /// </summary>
    public partial class CustomerFeedback : UserControl
    {         
        /// <summary>
        /// The view is an empty grid; the constructor only loads its markup.
        /// </summary>
        public CustomerFeedback()
        {
            InitializeComponent();
        }
    }
}
