/*
 * Code-behind for the main window: it sets a MainWindowViewModel as the data context, lets only
 * digits be typed into text inputs, and closes the window when a button is clicked.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using ToolboxDatabaseManagement.ViewModel;

namespace ToolboxDatabaseManagement
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = new MainWindowViewModel();
        }

        private void UIElement_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var regex = new Regex("[^0-9]+"); //regex that matches disallowed text
            // Setting Handled cancels the typed text, so "7" is accepted but "7a" is rejected.
            e.Handled = regex.IsMatch(e.Text);
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
