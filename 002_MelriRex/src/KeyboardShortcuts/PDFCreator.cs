/*
 * Lays out a keyboard shortcuts list as a PdfSharp document. The first page starts with a title
 * image. Each area that has shortcuts then gets an underlined heading and one row per shortcut,
 * with the command on the left, the keys right-aligned and a thin rule beneath. The static
 * _currentYPoint carries the vertical position, in points from the page top, through the whole
 * build, and a new page starts when it passes a threshold.
 */
namespace MelriRex.KeyboardShortcuts
{
  using System;
  using PdfSharp.Pdf;
  using PdfSharp.Drawing;
  using System.Reflection;
  using System.Linq;
  using System.Windows.Media.Imaging;

  public class PDFCreator
  {
    private const int ImageXPoint = 260;
    private const int LineLength = 560;
    private const int HeadingBottomMargin = 23;
    private const int ShortcutTopMargin = 6;
    private const int ShortcutBottomMargin = 18;
    private const int LineSideMargin = 52;
    private const int TextMargin = 57;
    private const int PageTopMargin = 30;
    private const int AreaCriticalYPoint = 670;
    private const int ShortcutCriticalYPoint = 750;

    /// <summary>
    /// Shared by all calls; BuildPDFDcoument resets it to 84 before laying out.
    /// </summary>
    static int _currentYPoint = 84;

    /// <summary>
    /// If XFont's constructor throws for the requested family, the same size is retried with
    /// Tahoma.
    /// </summary>
    public static XFont BuildFont(string name, double size)
    {
      var font = default(XFont);
      try
      {
        font = new XFont(name, size);
      }
      catch
      {
        font = new XFont("Tahoma", size);
      }

      return font;
    }

    public static PdfDocument BuildPDFDcoument(KeyboardShortcutsList keyboardShortcuts)
    {
      _currentYPoint = 84;
      // Registers the font resolver before any XFont is created in this build.
      SLLocalSpooler.WindowsFontResolver.Register();

      var document = new PdfDocument();
      document.Info.Title = "Keyboard Shortcuts";

      var page = document.AddPage();
      var graph = XGraphics.FromPdfPage(page);

      var uri = new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/KeyboardShortcuts/MelriRex_Shortcuts_Title.png");
      var imageStream = System.Windows.Application.GetResourceStream(uri).Stream;
      var img = XImage.FromStream(imageStream);
      graph.DrawImage(img, ImageXPoint, TextMargin);

      // Areas with no shortcuts are skipped; Areas and every Shortcuts list must be non-null.
      var availableShortcuts = keyboardShortcuts.Areas.Where((area) => area.Shortcuts.Count > 0);
      foreach (Area areaItem in availableShortcuts)
      {
        // Starting from 84, the first area's heading moves to 141 and its underline sits at 164.
        // An area starting beyond 670 moves to a new page at 30.
        if (_currentYPoint > AreaCriticalYPoint)
        {
          page = document.AddPage();
          graph = XGraphics.FromPdfPage(page);
          _currentYPoint = PageTopMargin;
        }
        else
        {
          _currentYPoint += TextMargin;
        }

        var areaFont = BuildFont("Segoe UI Semibold", 13);
        var areaBrush = new XSolidBrush(XColor.FromArgb(0xFF, 0x33, 0x33, 0x33));
        graph.DrawString(areaItem.Heading, areaFont, areaBrush, new XRect(TextMargin, _currentYPoint, page.Width.Point, page.Height.Point), XStringFormats.TopLeft);

        var linePen = new XPen(XColor.FromArgb(0xFF, 0x99, 0x99, 0x99), 0.5);
        _currentYPoint += HeadingBottomMargin;
        graph.DrawLine(linePen, LineSideMargin, _currentYPoint, LineLength, _currentYPoint);

        foreach (var shortcutItem in areaItem.Shortcuts)
        {
          // Each row advances 6 before its text and 18 after, 24 in all, and a row starting past
          // 750 moves to a new page.
          if (_currentYPoint > ShortcutCriticalYPoint)
          {
            page = document.AddPage();
            graph = XGraphics.FromPdfPage(page);
            _currentYPoint = PageTopMargin;
          }

          var font = BuildFont("Segoe UI Normal", 11);
          var brush = new XSolidBrush(XColor.FromArgb(0xFF, 0x33, 0x33, 0x33));
          _currentYPoint += ShortcutTopMargin;
          graph.DrawString(shortcutItem.Command, font, brush, new XRect(TextMargin, _currentYPoint, page.Width.Point, page.Height.Point), XStringFormats.TopLeft);

          var keysFormat = new XStringFormat();
          keysFormat.Alignment = XStringAlignment.Far;
          brush = new XSolidBrush(XColor.FromArgb(0xFF, 0x66, 0x66, 0x66));
          // The keys rectangle ends 57 points before the right page edge, so Far alignment mirrors
          // the command's 57-point left margin.
          graph.DrawString(shortcutItem.Keys, font, brush, new XRect(0, _currentYPoint, page.Width.Point - TextMargin, page.Height.Point), keysFormat);

          linePen = new XPen(XColor.FromArgb(0xFF, 0xDE, 0xDE, 0xDE), 0.25);
          _currentYPoint += ShortcutBottomMargin;
          graph.DrawLine(linePen, LineSideMargin, _currentYPoint, LineLength, _currentYPoint);
        }
      }

      return document;
    }
  }
}
