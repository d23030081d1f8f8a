using System.Windows;
using BririDex.Model;

namespace BririDex.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            DataContext = new MainWindowVM();
            InitializeComponent();
        }

        /// <summary>
        /// Shows the window, and brings it to the front when activate is true.
        /// </summary>
        public void ShowWindowAsActive(bool activate)
        {
            Show();
            if (activate)
            {
                Activate();
            }
        }
    }
}
