/*
 * Editing window for an analysis whose results section is generated at runtime. Each time the
 * DataContext changes, the results grid is rebuilt with one labelled text box per entry in the
 * AnalysisViewModel's ResultProperties. Each box is bound to the matching property under
 * ResultsViewModel and validated through IDataErrorInfo; the executor combo box lists
 * App.Executors.
 */
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WinUI.Analyses;

namespace WinUI.Windows
{
    public partial class EditAnalysisWindow 
    {
        public EditAnalysisWindow()
        {
            InitializeComponent();
            // App.Executors is read once when the window is constructed.
            ComboExecutor.ItemsSource = App.Executors;
            DataContextChanged += (sender, args) => BuildResultRows();
        }

        /// <summary>
        /// A labelled box per described result property, validated through IDataErrorInfo.
        /// </summary>
        private void BuildResultRows()
        {
            // Rows and children are cleared first so that a new DataContext does not stack rows
            // onto the old ones; a context that is not an AnalysisViewModel leaves the grid empty.
            GridResults.Children.Clear();
            GridResults.RowDefinitions.Clear();
            if (!(DataContext is AnalysisViewModel analysis))
                return;
            foreach (var property in analysis.ResultProperties)
            {
                var row = GridResults.RowDefinitions.Count;
                GridResults.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Each result property needs a DescriptionAttribute; without one,
                // GetCustomAttribute returns null and reading Description throws.
                var label = new TextBlock { Text = property.GetCustomAttribute<DescriptionAttribute>().Description, Margin = new Thickness(2, 2, 8, 2) };
                var box = new TextBox { Margin = new Thickness(2) };
                // The path is relative to the window's DataContext, and the PropertyChanged
                // trigger pushes each keystroke so that validation errors show while typing.
                box.SetBinding(TextBox.TextProperty, new Binding("ResultsViewModel." + property.Name)
                {
                    ValidatesOnDataErrors = true,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                Grid.SetRow(label, row);
                Grid.SetRow(box, row);
                Grid.SetColumn(box, 1);
                GridResults.Children.Add(label);
                GridResults.Children.Add(box);
            }
        }
    }
}
