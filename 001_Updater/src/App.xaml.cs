/*
 * Reads switch and value pairs from the command line and opens the download window only when the
 * offered version is newer than the current one. A missing version switch leaves that side at the
 * default version, so the window opens only if the new version is given and is higher.
 */
using System;
using System.Windows;

namespace Updater
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        void Application_Startup(object sender, StartupEventArgs e)
        {
            // Both start as the same default 0.0 value, so without "-newversion" the comparison
            // below is false and nothing is shown.
            Version currentVersion = new Version();
            Version newVersion = currentVersion;
            string updateMessage = "";
            string downloadURL = "";
            string productName = "";
            int filesize = 0;
            // Each recognised switch takes the next argument as its value. Example: "-version 1.2
            // -newversion 1.3" gives current 1.2 and new 1.3, and the value arguments themselves
            // match no case.
            for (int i = 0; i < e.Args.Length; i++) {

                string param = e.Args[i];
                switch (param) {
                    case "-message":
                        updateMessage = e.Args[i + 1];
                        break;
                    case "-version":
                        currentVersion = new Version(e.Args[i + 1]);
                        break;
                    case "-newversion":
                        newVersion = new Version(e.Args[i + 1]);
                        break;
                    case "-downloadURL":
                        downloadURL = e.Args[i + 1];
                        break;
                    case "-downloadFileSize":
                        filesize = Convert.ToInt32(e.Args[i + 1]);
                        break;
                    case "-productName":
                        productName = e.Args[i + 1];
                        break;
                }
            }
            // Any exception from building the window, such as new Uri on an empty download URL, is
            // caught with no message.
            try {
                
                // Version compares components numerically, so 1.10 counts as newer than 1.9.
                if (newVersion > currentVersion) {
                    MainWindow = new MainWindow(updateMessage, newVersion, new Uri(downloadURL), filesize,productName);
                    MainWindow.Show();
                }
            }
            catch { }
        }
    }
}
