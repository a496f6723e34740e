/*
 * Admin window that gives each of its four tables its own editing view model once the window has
 * loaded.
 */
using System.Windows;
using WinUI.Communication;
using WinUI.Models.EntityData;
using WinUI.Utils;
using WinUI.ViewModel.Administration;

namespace WinUI.Windows
{
    public partial class AdminWindow
    {
        public AdminWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Assigned in the Loaded handler, so the view models are created only when the window
            // is actually loaded.
            TableDoctors.DataContext = new EditDoctorsViewModel();
            TableDiagnoses.DataContext = new EditDiagnosesViewModel();
            TablePriceList.DataContext = new EditPriceListViewModel();
            TableUsers.DataContext = new EditUsersViewModel();
        }
    }
}
