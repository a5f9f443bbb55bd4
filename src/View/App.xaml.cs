using System.Windows;

namespace TrackBack.View
{
    /// <summary>
    /// The program's start: opens the main window. The program ends when the main window closes,
    /// since the log window only hides when it is closed.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            new MainWindow().Show();
        }
    }
}
