/*
 * Modal MessageBox wrappers with fixed Russian captions and icons: OK-only information and warning
 * boxes, and a Yes/No question returned as a bool.
 */
using System.Windows;

namespace WinUI.Utils
{
    public static class PopupMessageManager
    {
        public static void Info(string text) =>
            MessageBox.Show(text, "Информация", MessageBoxButton.OK, MessageBoxImage.Information);

        public static void Warning(string text) =>
            MessageBox.Show(text, "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);

        /// <summary>
        /// True when the user answers Yes.
        /// </summary>
        public static bool Question(string text) =>
            MessageBox.Show(text, "Вопрос", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
    }
}
