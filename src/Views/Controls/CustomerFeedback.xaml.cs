using System.Windows;
using System.Windows.Controls;
using BririDex.Model;

namespace BririDex.Views.Controls
{
    /// <summary>
    /// Interaction logic for CustomerFeedback.xaml
    /// </summary>
    public partial class CustomerFeedback : UserControl
    {         
        /// <summary>
        /// FeedbackType2 raises no change event, so it is set before the markup binds the labels.
        /// </summary>
        public CustomerFeedback()
        {
            CustomerFeedbackVM viewModel = new CustomerFeedbackVM();
            viewModel.FeedbackType2 = (Application.Current as App).saveData.FeedbackType;
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
