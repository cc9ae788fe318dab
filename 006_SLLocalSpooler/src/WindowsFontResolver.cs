using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using PdfSharp.Fonts;

namespace SLLocalSpooler
{
    /// <summary>
    /// Hands PDFsharp the installed Windows fonts by name (the Core build's own platform resolver
    /// knows only a few families). Faces come from the registry's font list; a family without
    /// the wanted bold/italic face is simulated from its regular face. Unknown names return null,
    /// so PDFsharp falls back to its platform resolver.
    /// </summary>
    public class WindowsFontResolver : IFontResolver
    {
        private const string FontsKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts";
        private readonly Dictionary<string, string> _faces = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// PDFsharp takes one resolver, and one UseWindowsFontsUnderWindows setting, for the whole
        /// process, before the first font is made; both PDF paths call this first.
        /// </summary>
        public static void Register()
        {
            if (GlobalFontSettings.FontResolver == null)
            {
                // The Core build of PDFsharp's own resolver finds the Windows fonts only when told to.
                GlobalFontSettings.UseWindowsFontsUnderWindows = true;
                GlobalFontSettings.FontResolver = new WindowsFontResolver();
            }
        }

        private WindowsFontResolver()
        {
            string fontDir = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
            foreach (RegistryKey root in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                using (RegistryKey key = root.OpenSubKey(FontsKey))
                {
                    if (key == null)
                        continue;
                    foreach (string name in key.GetValueNames())
                    {
                        string file = key.GetValue(name) as string;
                        int paren = name.LastIndexOf(" (", StringComparison.Ordinal);
                        if (string.IsNullOrEmpty(file) || paren < 0 || name.Contains(" & "))
                            continue;
                        _faces[name.Substring(0, paren)] = Path.IsPathRooted(file) ? file : Path.Combine(fontDir, file);
                    }
                }
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            string style = bold && italic ? " Bold Italic" : bold ? " Bold" : italic ? " Italic" : "";
            if (_faces.ContainsKey(familyName + style))
                return new FontResolverInfo(familyName + style);
            if (_faces.ContainsKey(familyName))
                return new FontResolverInfo(familyName, bold, italic);
            return null;
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(_faces[faceName]);
        }
    }
}
