/*
 * Code-behind for the WPF configuration dialog; all of its behaviour comes from the view model set
 * as its DataContext.
 */
using System.Windows;

namespace Vellara.DrawingConfigurationServices
{
    public partial class DrawingConfigurationWindow : Window
    {
        public DrawingConfigurationWindow()
        {
            InitializeComponent();
        }
    }
}
