using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MelriRex.Cursors
{
    /// <summary>
    /// The tools' cursors, which the views' SetToolCursor finds by name and shows beside the pointer together with the
    /// tool's fade text. The art is a placeholder: one small glyph for every tool, drawn in red when the tool refuses.
    /// </summary>
    public class ToolCursor : UserControl
    {
        public ToolCursor() : this(Brushes.Black) { }

        protected ToolCursor(Brush stroke)
        {
            IsHitTestVisible = false;
            Content = new Path { Stroke = stroke, Fill = Brushes.White, StrokeThickness = 1.5, Data = Geometry.Parse("M 0,0 L 12,0 12,12 0,12 Z M 3,6 L 9,6 M 6,3 L 6,9") };
        }
    }

    /// <summary>A tool's refusal: the placeholder glyph in red.</summary>
    public class ToolErrCursor : ToolCursor
    {
        public ToolErrCursor() : base(Brushes.Red) { }
    }

    public class AddConnCursor : ToolCursor { }
    public class AddConnNewNetCursor : ToolCursor { }
    public class AddWireCursor : ToolCursor { }
    public class ArcCursor : ToolCursor { }
    public class CircleCursor : ToolCursor { }
    public class CompCursor : ToolCursor { }
    public class EndWireAtPinCursor : ToolCursor { }
    public class EndWireAtTieCursor : ToolCursor { }
    public class InsertTrackCornerCursor : ToolCursor { }
    public class LineCursor : ToolCursor { }
    public class MoveCursor : ToolCursor { }
    public class MoveSectionCursor : ToolCursor { }
    public class MoveTrackCornerCursor : ToolCursor { }
    public class NCCursor : ToolCursor { }
    public class PadCursor : ToolCursor { }
    public class PcbTextCursor : ToolCursor { }
    public class PinCursor : ToolCursor { }
    public class PolyCursor : ToolCursor { }
    public class PortCursor : ToolCursor { }
    public class QuickSymCursor : ToolCursor { }
    public class RectCrnCursor : ToolCursor { }
    public class RectCursor : ToolCursor { }
    public class RectEdgeCursor : ToolCursor { }
    public class RouteCursor : ToolCursor { }
    public class RulerCursor : ToolCursor { }
    public class SchTextCursor : ToolCursor { }
    public class StartWireCursor : ToolCursor { }
    public class AddWireErrCursor : ToolErrCursor { }
    public class MoveSectionErrCursor : ToolErrCursor { }
    public class PinErrCursor : ToolErrCursor { }
}
