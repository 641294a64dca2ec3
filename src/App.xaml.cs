using System.Windows;

namespace AtasciiView {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {

        // The first argument is the file to open; Main's constructor reads it from Properties.
        private void Application_Startup(object sender, StartupEventArgs e) {
            if (e.Args.Length > 0) Properties["Filename"] = e.Args[0];
        }
    }
}
