/*
 * Prints plain text as a FlowDocument without showing the print dialog, and prints today's server
 * journal filtered to one shift.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Ninject;
using Reports.ReportGenerator;
using WinUI.Communication;

namespace WinUI.Utils
{
    public static class Printing
    {
        /// <summary>
        /// Prints plain text on the default printer.
        /// </summary>
        public static void Print(string title, string text)
        {
            var dialog = new PrintDialog();
            // ColumnWidth set to the printable width keeps one column per page, as FlowDocument
            // otherwise splits wide pages into several columns.
            var document = new FlowDocument(new Paragraph(new Run(text)))
            {
                FontFamily = new FontFamily("Consolas"),
                FontSize = 12,
                PagePadding = new Thickness(50),
                ColumnWidth = dialog.PrintableAreaWidth
            };
            dialog.PrintDocument(((IDocumentPaginatorSource)document).DocumentPaginator, title);
        }

        /// <summary>
        /// The first shift is everything before 14:00, the second the rest of the day.
        /// </summary>
        public static void PrintTodayJournal(bool firstShift)
        {
            // Parsed as (Hour < 14) == firstShift: a row at 13:59 goes to the first shift, one at
            // 14:00 to the second.
            var rows = ServerConnector.GetTodayJournal().Where(x => x.CreationDate.Hour < 14 == firstShift);
            var text = App.Kernel.Get<IReportGenerator>().CreateJournal(DateTime.Today, firstShift, rows);
            Print("Журнал", text);
        }
    }
}
