using System.Windows;

namespace WinUI.Windows
{
    public partial class EditAnalysisWindow 
    {
        public EditAnalysisWindow()
        {
            InitializeComponent();
        }
    }
}
