using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace CadCore
{
    /// <summary>
    /// The brand's name, server addresses and per-user settings. Addresses come from the
    /// program's configuration file (appSettings keys named like the properties); a missing key
    /// reads as "". Per-user values live in HKCU\Software\TalvoLix, LLC\&lt;BrandName&gt;, the key
    /// the program keeps its restart file and recent files in.
    /// </summary>
    public static class BrandUtils
    {
        public const string BrandName = "MelriRex";

        private const string RegistryPath = "Software\\TalvoLix, LLC\\" + BrandName;

        public static string APIDomain { get { return Setting("APIDomain"); } }
        public static string PartSearchHost { get { return Setting("PartSearchHost"); } }
        public static string OrderPCBsHost { get { return Setting("OrderPCBsHost"); } }
        public static string DownloadURL { get { return Setting("DownloadURL"); } }
        public static string UpdateUrl { get { return Setting("UpdateUrl"); } }
        public static string InternetConnectionTestUrl { get { return Setting("InternetConnectionTestUrl"); } }
        public static string AccountURL { get { return Setting("AccountURL"); } }
        public static string SignupURL { get { return Setting("SignupURL"); } }
        public static string ForgotPasswordURL { get { return Setting("ForgotPasswordURL"); } }

        /// <summary>
        /// Users sign in with their e-mail address rather than a user name.
        /// </summary>
        public static bool LoginWithEmail { get { return true; } }

        /// <summary>
        /// appSettings "PartCatalog" names a PartCatalogs member; missing or unknown names give
        /// DefaultPartCatalog.
        /// </summary>
        private static PartCatalogs PartCatalog
        {
            get
            {
                PartCatalogs catalog;
                if (!Enum.TryParse(Setting("PartCatalog"), true, out catalog))
                    catalog = PartCatalogs.DefaultPartCatalog;
                return catalog;
            }
        }

        public static bool usePartCatalog(PartCatalogs catalog)
        {
            return PartCatalog == catalog;
        }

        /// <summary>
        /// The query fragment that tells the servers which catalogue to use, e.g.
        /// "catalog=DefaultPartCatalog".
        /// </summary>
        public static string PartCatalogAPIParameter()
        {
            return "catalog=" + PartCatalog;
        }

        /// <summary>
        /// An id for this user's installation, made on first use and kept.
        /// </summary>
        public static string userGuid
        {
            get
            {
                string guid = GetValue("UserGuid");
                if (string.IsNullOrEmpty(guid))
                {
                    guid = Guid.NewGuid().ToString();
                    SetValue("UserGuid", guid);
                }
                return guid;
            }
        }

        /// <summary>
        /// The program version that ran last; null before the first run.
        /// </summary>
        public static string lastVersion
        {
            get { return GetValue("LastVersion"); }
            set { SetValue("LastVersion", value); }
        }

        /// <summary>
        /// id gets the stored login id (or null) even when there is no password. Returns true
        /// only when both an id and a password are stored. The password is kept encrypted for
        /// the current Windows user.
        /// </summary>
        public static bool GetLoginCredentials(out string id, out string password)
        {
            id = GetValue("LoginId");
            password = null;
            string stored = GetValue("LoginPassword");
            if (!string.IsNullOrEmpty(stored))
            {
                try
                {
                    byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser);
                    password = Encoding.UTF8.GetString(data);
                }
                catch
                {
                }
            }
            return !string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(password);
        }

        public static void SetLoginCredentials(string id, string password)
        {
            SetValue("LoginId", id);
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(password ?? ""), null, DataProtectionScope.CurrentUser);
            SetValue("LoginPassword", Convert.ToBase64String(data));
        }

        public static void ClearLoginCredentials()
        {
            DeleteValue("LoginId");
            DeleteValue("LoginPassword");
        }

        /// <summary>
        /// Documents\&lt;BrandName&gt;, created if absent.
        /// </summary>
        public static string GetUserDirectory()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), BrandName);
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// The folder the program was started from.
        /// </summary>
        public static string GetExecutingDirectory()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// True when the file exists and cannot be opened for writing, e.g. because another
        /// program has it open.
        /// </summary>
        public static bool CheckFileUsed(string filename)
        {
            if (!File.Exists(filename))
                return false;
            try
            {
                using (new FileStream(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return true;
            }
        }

        /// <summary>
        /// Opens the address in the user's browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        /// <summary>
        /// Opens Explorer on the path; with selectFile, on its folder with the file selected.
        /// </summary>
        public static void ExploreFile(string path, bool selectFile)
        {
            string args = selectFile ? "/select,\"" + path + "\"" : "\"" + path + "\"";
            Process.Start("explorer.exe", args);
        }

        /// <summary>
        /// The brand's colour for highlighted buttons.
        /// </summary>
        public static CadColor GetThemeBackgroundColor()
        {
            return new CadColor(255, 0xDD, 0xEE, 0xFF);
        }

        private static string Setting(string key)
        {
            return ConfigurationManager.AppSettings[key] ?? "";
        }

        /// <summary>
        /// Registry failures read as null and are otherwise ignored, as in PcbAppClass.
        /// </summary>
        private static string GetValue(string name)
        {
            try
            {
                using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(RegistryPath))
                {
                    return regKey == null ? null : regKey.GetValue(name) as string;
                }
            }
            catch
            {
                return null;
            }
        }

        private static void SetValue(string name, string value)
        {
            try
            {
                using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(RegistryPath))
                {
                    if (regKey != null)
                        regKey.SetValue(name, value ?? "", RegistryValueKind.String);
                }
            }
            catch
            {
            }
        }

        private static void DeleteValue(string name)
        {
            try
            {
                using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(RegistryPath))
                {
                    if (regKey != null)
                        regKey.DeleteValue(name, false);
                }
            }
            catch
            {
            }
        }
    }
}
