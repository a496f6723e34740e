/*
 * A dialog that, once loaded, binds its TableExtracts area to a new ExtractViewModel; MainWindow
 * opens it modally.
 */
using System.Windows;
using WinUI.ViewModel.Administration;

namespace WinUI.Windows
{
    public partial class SuperAdminWindow
    {
        public SuperAdminWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            TableExtracts.DataContext = new ExtractViewModel();
        }
    }
}
