using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Xml.Linq;
using CadCore;
using Framework;
using Framework.CadObject;
using MelriRex.Forms;
using MelriRex.UpdateInfo;
using System.Runtime.ExceptionServices;
using WpfDX;
using WpfDX.Exceptions;
using SharpDX;
using SharpDX.WPF;
using ComputerInfo = Microsoft.VisualBasic.Devices.ComputerInfo;
using System.Management;
using System.Windows.Controls.Primitives;
using System.Diagnostics.PerformanceData;
using System.Net;
using MelriRex.Helpers;
using System.Text;
using MelriRex.REST;
using System.Reflection;

namespace MelriRex
{
	public partial class App : Application
    {
        private bool _inCrashRecoveryMode;
        public bool Crashing;
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            string scriptFileName = "new";
            string unitOfMeasure = "0";
            string roomDirectory = "";
			string cmdLineDoc = "";

            this.DispatcherUnhandledException +=
                new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);

			Microsoft.Win32.SystemEvents.PowerModeChanged += (s, ev) =>
				{
		            if (ev.Mode == Microsoft.Win32.PowerModes.Resume )
            			CadFramework.Mapper.SendMessage("StartResume");
					else if( ev.Mode ==  Microsoft.Win32.PowerModes.Suspend )
            			CadFramework.Mapper.SendMessage("StartSuspend");
				};

            Assembly thisAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            AssemblyName assemblyInfo = new AssemblyName(thisAssembly.FullName);
            Version version = assemblyInfo.Version;

			for (int i = 0; i < e.Args.Length; i++)
            {
                string arg = e.Args[i];
                switch (arg)
                {
                    case "-C":
                        _inCrashRecoveryMode = true;
                        continue;
                    case "-v":
			            System.IO.File.WriteAllText(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "pcbwebversion.txt"), version.ToString());
                        Shutdown();
                        return;
				}

                cmdLineDoc = arg;
            }

            PcbAppClass pcbApp = new PcbAppClass();
            if( String.IsNullOrEmpty(cmdLineDoc))
            {
                cmdLineDoc = pcbApp.GetRestartFile();
                if (cmdLineDoc != null)
                    pcbApp.ClearRestartFile();
            }

            OperatingSystem os = Environment.OSVersion;
            Framework.CadFramework.InitFramework(thisAssembly, pcbApp, version, roomDirectory, scriptFileName, unitOfMeasure, os.Platform);
            DXSharing.InitRM(CadFramework.Rm);

            if (CheckForVM())
            {
                Shutdown();
                return;
            }

			MainWindow = new MainWindow();

			if (!System.Diagnostics.Debugger.IsAttached && !_inCrashRecoveryMode && CheckForUpdates(cmdLineDoc, pcbApp))
				return;

            EndpointBase.InternetConnectionUp();

            MainWindow.Show();
            MainWindow.Drop += new DragEventHandler(MainWindow_Drop);

            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            pcbApp.MainPage = mainWindow;
            if (mainWindow != null)
            {
                pcbApp.RootVisual = new FWGrid(mainWindow.LayoutRoot);
                pcbApp.AppSite = new FWGrid(mainWindow.AppGrid);
                pcbApp.ViewSite = new FWGrid(mainWindow.ClientGrid);
            }
            pcbApp.DefineAppCommands();
			
            string currentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            if (currentVersion != BrandUtils.lastVersion)
            {
                BrandUtils.lastVersion = currentVersion;

                string OS = "Unknown";

                try
                {
                    ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem");
                    foreach (ManagementObject item in query.Get())
                    {
                        OS = item["Caption"].ToString();
                        break;
                    }
                }
                catch { }

                Dictionary<string, string> versionData = new Dictionary<string, string>();
                versionData.Add("Version", Assembly.GetExecutingAssembly().GetName().Version.ToString());
                versionData.Add("OS", OS + " " + Environment.OSVersion.ServicePack);
                versionData.Add("RAM", (Math.Round(new ComputerInfo().TotalPhysicalMemory / 1024.0 / 1024.0 / 1024.0, 1).ToString("F1") + " GB"));
                AnalyticsEndpoint endpoint = new AnalyticsEndpoint("Config", versionData);
            }

            {
                Dictionary<string, string> actiondata = new Dictionary<string, string>();

                if (String.IsNullOrEmpty(cmdLineDoc))
                {
                    CadFramework.Mapper.SendMessage("FileNewDesign");
                    actiondata.Add("FileSelected", "F");
                }
                else
                {
                    CadFramework.Mapper.SendMessage("FileOpenLocalDesign", cmdLineDoc);
                    actiondata.Add("FileSelected", "T");
                }

               	CadFramework.Mapper.SendMessage("StartResume");

				AnalyticsEndpoint endpoint1 = new AnalyticsEndpoint("Run", actiondata);
            }
        }

        private bool CheckForVM()
        {
            bool rc = false;
            if (SystemInfo.IsInVMWare())
            {
                MessageBox.Show(CadFramework.Rm.GetString("VM_VMWareNotSupported"));
                rc = true;
            }
            else if (SystemInfo.IsInVirtualBox())
            {
                MessageBox.Show(CadFramework.Rm.GetString("VM_VirtualBoxNotSupported"));
                rc = true;
            }
            else if (SystemInfo.IsInParallelsDesktop())
            {
            }
            return rc;
        }

        private class UpdateInfo
        {
            public string UpdateMessage { get; set; }
            public Version Version { get; set; }
            public Version NewVersion { get; set; }
            public string UrlString { get; set; }
            public int FileSize { get; set; }
            public CheckingForUpdateDlg CheckingDlg { get; set; }
        }

        private static string EscapeArgument(string value)
        {
            return value == null ? value : value.Replace("\"", "\\\"");
        }

        internal bool CheckForUpdates(string cmdLineDoc, PcbAppClass pcbApp)
        {
            try
            {
                UpdateInfo updateInfo = new UpdateInfo {};
                GetUpdateInfo(updateInfo);
                if (updateInfo.FileSize > 0)
                {
                    UpdateDlg updateDlg = new UpdateDlg();
                    updateDlg.ShowDialog();
                    if (updateDlg.DialogResult ?? false)
                    {
                        string updaterPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MelriRexUpdater.exe");
                        try
                        {
                            if( ! String.IsNullOrEmpty(cmdLineDoc))
                            {
                                pcbApp.SetRestartFile(cmdLineDoc);
                            }
                            Process.Start(updaterPath, string.Format(@"-message ""{0}"" -version {1} -newversion {2} -downloadURL {3} -downloadFileSize {4} -productName {5}", EscapeArgument(updateInfo.UpdateMessage), updateInfo.Version, updateInfo.NewVersion, updateInfo.UrlString, updateInfo.FileSize, BrandUtils.BrandName));
                            Application.Current.Shutdown();
                            return true;
                        }
                        catch
                        {
                            string msg = CadFramework.Rm.GetString("UpdateFailed");
                            if (msg != null)
                                MessageBox.Show(msg.Replace("%1", BrandUtils.DownloadURL));
                        }
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        private class UpdateMonitorInfo
        {
            public CheckingForUpdateDlg CheckingDlg { get; set; }
            public Thread UpdateInfoThread { get; set; }
        }
		
        private void GetUpdateInfo(UpdateInfo updateInfo)
        {
            Thread operation = new Thread(new ParameterizedThreadStart(GetUpdateInfo));
            string msg = CadFramework.Rm.GetString("AutoUpdate_Message"); 
            if (msg != null)
                updateInfo.UpdateMessage = msg.Replace("%1", BrandUtils.BrandName); 
            updateInfo.Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            updateInfo.NewVersion = updateInfo.Version;
            updateInfo.UrlString = "";
            updateInfo.FileSize = 0;
            try
            {
                updateInfo.CheckingDlg = null;  
                updateInfo.CheckingDlg = new CheckingForUpdateDlg();
            }
            catch
            {
            }
            operation.Start(updateInfo);
            operation.Join(2000);
            if (operation.IsAlive && updateInfo.CheckingDlg != null)
            {
                UpdateMonitorInfo monitorInfo = new UpdateMonitorInfo();
                Thread monitor = new Thread(new ParameterizedThreadStart(MonitorUpdate));
                monitorInfo.UpdateInfoThread = operation;
                monitorInfo.CheckingDlg = updateInfo.CheckingDlg;
                monitor.Start(monitorInfo);
                updateInfo.CheckingDlg.ShowDialog();
            }
            else if (operation.IsAlive)
                operation.Join(5000);
        }
        private void MonitorUpdate(object updateMonitorObj)
        {
            UpdateMonitorInfo updateMonitor = ((UpdateMonitorInfo)updateMonitorObj);
            updateMonitor.UpdateInfoThread.Join(10000);
            if (Application.Current != null)
            { 
                    Application.Current.Dispatcher.BeginInvoke((Action)updateMonitor.CheckingDlg.Close);
            }
        }

        private void GetUpdateInfo(object updateObj)
        {
            UpdateInfo updateInfo = ((UpdateInfo)updateObj);
            try
            {
               
                WebClient client = new WebClient();
				string updateText = client.DownloadString(BrandUtils.UpdateUrl);
                string[] lines = updateText.Split(new char[2]
                {
                    '\r',
                    '\n'
                }, StringSplitOptions.RemoveEmptyEntries);
                char[] equalsSign = new char[1] { '=' };
                foreach (string line in lines)
                {
                    string[] keyValue = line.Split(equalsSign, 2);
                    if (keyValue[0] == "UpdateMessage")
                        updateInfo.UpdateMessage = keyValue[1];
                    if (keyValue[0] == "Version")
                        updateInfo.NewVersion = new Version(keyValue[1]);
                    if (keyValue[0] == "URL")
                        updateInfo.UrlString = keyValue[1];
                }
                if (updateInfo.NewVersion > updateInfo.Version)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(updateInfo.UrlString);
                    request.Method = "HEAD";
                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                    updateInfo.FileSize = (int)response.ContentLength;
                    response.Close();
                }
            }
            catch (Exception)
            {
            }
            if (Application.Current != null && updateInfo.CheckingDlg != null)
            {
                System.Windows.Threading.Dispatcher mainDispatcher = Application.Current.Dispatcher;
                mainDispatcher.BeginInvoke((Action)updateInfo.CheckingDlg.Close);
            }
        }

        void MainWindow_Drop(object sender, DragEventArgs e)
        {
            StringCollection myStringCollection = ((DataObject)e.Data).GetFileDropList();
            if (myStringCollection.Count > 0)
            {
                string filename = myStringCollection[0];
                CadFramework.Mapper.SendMessage("FileOpenLocalDesignDrop", filename);
            }
        }

        private DXException FindDXException(Exception e)
        {
            for (Exception ex = e; ex != null; ex = ex.InnerException)
                if (ex is DXException)
                    return ex as DXException;
            return null;
        }

        private DXException FindNonCLSDXException(Exception e)
        {
            for (Exception ex = e; ex != null; ex = ex.InnerException)
				if( ex.TargetSite != null && ex.TargetSite.ReflectedType != null)
				{
					 if (!ex.TargetSite.Name.Contains("CheckError") && ex.TargetSite.ReflectedType.FullName.Contains("SharpDX"))
		                    return new DXDeviceException(ex.Message);
				}
            return null;
        }

        private bool HandleDXException(DXException e)
        {
            MessageBox.Show("The application encountered an exception.\n"+e.Message);
            Shutdown();
            return true;
        }

        private string BuildErrorMessage(Exception e)
        {
            string message = e.Message + "\\n" + e.StackTrace.Replace('"', '\'').Replace("\r\n", "\\n");
            for (Exception ie = e.InnerException; ie != null; ie = ie.InnerException)
                message += "\\nInnerException " + ie.Message + "\\n" + ie.StackTrace.Replace('"', '\'').Replace("\r\n", "\\n");
            return message;
        }

        static class Diags
        {
            public static string AppVersionInfo
            {
                get
                {
                    System.Reflection.Assembly cur = System.Reflection.Assembly.GetExecutingAssembly();
                    System.Reflection.AssemblyName assemblyInfo = new System.Reflection.AssemblyName(cur.FullName);
                    return assemblyInfo.Version.ToString();
                }
            }

            public static string OsVersionInfo
            {
                get
                {
                    string OS = "Unknown";

                    try
                    {
                        ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem");
                        foreach (ManagementObject item in query.Get())
                        {
                            OS = item["Caption"].ToString();
                            break;
                        }
                    }
                    catch { }

                    return OS + " " + Environment.OSVersion.ServicePack;
                }
            }

            public static string RamInfo
            {
                get
                {
                    string RAM = "Unknown";

                    try
                    {
                        RAM = Math.Round(new ComputerInfo().TotalPhysicalMemory / 1024.0 / 1024.0 / 1024.0, 1).ToString("F1") + " GB";
                    }
                    catch { }

                    return RAM;
                }
            }
        }

        private string AddDiagnosticsData(string baseMessage)
        {
            return "Version " + Diags.AppVersionInfo + "\\n" + baseMessage + "\\n\\n" +
                "OS: " + Diags.OsVersionInfo + ", RAM: " + Diags.RamInfo + "\\n" +
                DXDiag.GetDiagnosticsData().Replace("\r\n", "\\n");
        }

        private string BuildUserErrorMessage(Exception e)
        {
            string message = "The application encountered an exception. You work has been saved. An attempt to resume will happen when you press OK." + "\n" + e.StackTrace;
            for (Exception ie = e.InnerException; ie != null; ie = ie.InnerException)
                message += "\nInnerException\n" + ie.StackTrace;
            return message;
        }

        void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (Crashing)
            {
                e.Handled = true;
                return;
            }

            Crashing = true;
            bool displayDialog = true;

            DXException dxe = FindDXException(e.Exception) ?? FindNonCLSDXException(e.Exception);

            SharpDXException sde = DXUtils.FindSharpDXException(e.Exception);
            if (null != sde)
            {
                if (CadFramework.CurrentController.CurrentView == null)
                    dxe = new DXDeviceException(sde.Message);
                else
                {
                    if (CadFramework.Mapper.SendMessage("RecreateDevice"))
                    {
                        e.Handled = true;
                        Crashing = false;
                        return;
                    }
                    else
                        displayDialog = false;
                }
            }

            if (dxe != null)
                if (HandleDXException(dxe))
				{
					 e.Handled = true;
					 Crashing = false;
					return;
				}

            string errormessage = BuildErrorMessage(e.Exception);
            DbDesign design = null;
            if (CadFramework.CurrentDesign != null)
                design = CadFramework.CurrentDesign.Design as DbDesign;

            // Snapshot the current design to the user directory
            string ApplicationLogDirectory = BrandUtils.GetUserDirectory();
            Directory.CreateDirectory(ApplicationLogDirectory);
            string filename = ApplicationLogDirectory + "/CrashFile.cad";

            Stream stream = new FileStream(filename, FileMode.Create);
            StreamWriter writer = new StreamWriter(stream);
            StringBuilder buffer = new StringBuilder(5000);
            XElement crashFile = new XElement("ElectronicDesign");
            if (design != null)
                design.Serialize(crashFile);
            buffer.Append(crashFile + Environment.NewLine);
            writer.Write(buffer.ToString());
            writer.Flush();
            writer.Close();

            if (displayDialog)
            {
                CrashReportDlg crashReportDlg = new CrashReportDlg(BuildUserErrorMessage(e.Exception), AddDiagnosticsData(errormessage));
                crashReportDlg.Owner = Application.Current.MainWindow;
                crashReportDlg.ShowDialog();
            }
            e.Handled = true;

			if (!_inCrashRecoveryMode )
            {
                // spawn process to open that file -
                try
                {
                    string appLocation = System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase;
                    appLocation = appLocation.Replace(@"file:///", "");
                    string args = "-C \"" + filename + "\"";
                    Process.Start(appLocation, args);
                }
                catch (Exception e1)
                {
                }
            }

            Shutdown();
        }
	}
}
