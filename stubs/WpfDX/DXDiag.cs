// Stand-in for WpfDX's device helpers (DXDiag, DXUtils, DXSharing), which are not part of the
// sources. DXDiag reports the comments written to it rather than adapter data.
using System;
using System.Resources;
using System.Text;
using SharpDX;

namespace WpfDX
{
    public static class DXDiag
    {
        private static readonly StringBuilder comments = new StringBuilder();

        public static void WriteComment(string comment)
        {
            lock (comments)
                comments.Append(comment).Append("\r\n");
        }

        public static string GetDiagnosticsData()
        {
            lock (comments)
                return "DirectX renderer: stand-in, draws nothing\r\n" + comments;
        }
    }

    public static class DXUtils
    {
        /// <summary>
        /// The first SharpDXException in the chain of inner exceptions, or null.
        /// </summary>
        public static SharpDXException FindSharpDXException(Exception e)
        {
            for (Exception ex = e; ex != null; ex = ex.InnerException)
                if (ex is SharpDXException)
                    return (SharpDXException)ex;
            return null;
        }
    }

    public static class DXSharing
    {
        /// <summary>
        /// The app's string resources; the stand-in renderers show no text, so they are not kept.
        /// </summary>
        public static void InitRM(ResourceManager rm)
        {
        }
    }
}
