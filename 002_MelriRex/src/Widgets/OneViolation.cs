using System.Windows.Media;
using Framework.CadObject;

namespace MelriRex.Widgets
{
    /// <summary>
    /// One row of a DrcViolationsMfgServiceCtrl list: the board's violation marker and how the
    /// row is drawn. IsError is set for violations of the house's own rules deck.
    /// </summary>
    public class OneViolation
    {
        public PcbViolation Marker { get; set; }
        public Brush IconColor { get; set; }
        public string Msg { get; set; }
        public bool IsError { get; set; }
        public Brush BackColor { get; set; }

        /// <summary>
        /// The list shows rows without a template, so the text of a row is its message.
        /// </summary>
        public override string ToString()
        {
            return Msg;
        }
    }
}
