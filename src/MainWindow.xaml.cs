using System.Windows;
using System.Windows.Input;
using Evnodor.ViewModel;

namespace Evnodor
{
    /// <summary>
    /// The operator window. Its DataContext is the MainViewModel of ViewModelLocator.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Enter in the serial-number box starts a test when the view model takes it from the
        /// keyboard.
        /// </summary>
        private void TbSerialNumber_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && DataContext is MainViewModel main && main.IsStartLoopFromKeyboard)
            {
                main.StartLoop();
            }
        }
    }
}
