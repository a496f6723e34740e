/*
 * Dialog that accepts a new password only when both boxes match and the password has at least 8
 * characters, then exposes it through Password.
 */
using System.Windows;
using WinUI.Utils;

namespace WinUI.Windows
{
    public partial class ChangePasswordWindow 
    {
        public string Password { get; set; }
        public ChangePasswordWindow()
        {
            InitializeComponent();
        }

        private void BtnAccept_Click(object sender, RoutedEventArgs e)
        {
            if (PwdOne.Password != PwdTwo.Password)
            {
                PopupMessageManager.Info("Пароли не совпадают!");

                return;
            }
            if (PwdOne.Password.Length< 8)
            {
                PopupMessageManager.Info("Пароль должен быть длиной минимум в 8 символов!");
                return;
            }

            // Password is set only here, so it stays null when the window is closed in any other
            // way.
            Password = PwdOne.Password;
            Close();
        }
    }
}
