using System.Windows;

namespace Evnodor
{
    /// <summary>
    /// The application that the station software creates and runs. It has no StartupUri: the
    /// caller shows the MainWindow.
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }
    }
}
