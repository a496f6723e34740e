/*
 * Shows the update check and download at start. Cancel, or closing the window, raises
 * CancelRequested; after an error the user may go on at once with Continue.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;

namespace WinUI.Windows
{
    public partial class UpdateWindow
    {
        private readonly TaskCompletionSource<bool> continueRequested = new TaskCompletionSource<bool>();

        private bool isForceClosing;

        public UpdateWindow()
        {
            InitializeComponent();
        }

        public event EventHandler CancelRequested;

        public void ForceClose()
        {
            isForceClosing = true;
            Close();
        }

        public void SetProgress(int percent)
        {
            ProgressDownload.IsIndeterminate = false;
            ProgressDownload.Value = percent;
        }

        public void SetStatus(string text) => TextStatus.Text = text;

        public void ShowError(string message)
        {
            TextError.Text = message;
            TextError.Visibility = Visibility.Visible;
            ProgressDownload.Visibility = Visibility.Collapsed;
            BtnCancel.Visibility = Visibility.Collapsed;
            BtnContinue.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Completes on Continue, on closing the window or when the timeout runs out.
        /// </summary>
        public Task WaitForContinueAsync(TimeSpan timeout) => Task.WhenAny(continueRequested.Task, Task.Delay(timeout));

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            BtnCancel.IsEnabled = false;
            CancelRequested?.Invoke(this, EventArgs.Empty);
        }

        private void BtnContinue_Click(object sender, RoutedEventArgs e) => continueRequested.TrySetResult(true);

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (isForceClosing)
                return;
            CancelRequested?.Invoke(this, EventArgs.Empty);
            continueRequested.TrySetResult(true);
        }
    }
}
