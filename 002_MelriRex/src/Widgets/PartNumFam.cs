using Framework;
using System.Windows;
using System.Windows.Controls;

namespace MelriRex.Widgets
{
    /// <summary>
    /// Container for communicating part number family information across modules
    /// </summary>
    public class PartNumFam
    {
        /// <summary>
        /// These four fields are internal, so only code in this assembly can fill them; other
        /// modules read the number through MfrPartNumber.
        /// </summary>
        internal string CatalogPartNumber;
        internal int PartFamily;
        internal string PartId;
        internal string PartNumber;

        /// <summary>
        /// Parts are identified as being fully specified when enough
        /// parameters have been selected to fully identify the part number
        /// </summary>
        public bool FullySpecified { get; set; }

        /// <summary>
        /// Convenient shortcut for the one published identifier in all software.
        /// </summary>
        public string MfrPartNumber { get { return PartNumber; } }
        
        /// <summary>
        /// Description and Category come from Props, not from the fields above, and are null when
        /// the prop is missing or is not a string.
        /// </summary>
        public string Description { get { return Props.GetProp("DESCRIPTION") as string; } }
        public string Category { get { return Props.GetProp("CATEGORY") as string; } }

        /// <summary>
        /// The part tips for this part family are configurable, delegating the creation
        /// of this content to the user module that uses a prop grid with this part family.
        /// </summary>
        public StackPanel PartToolTipContent { get; set; }

        /// <summary>
        /// Props is never null: it is created here and has no setter.
        /// </summary>
        internal Framework.CadObject.Props Props = new Framework.CadObject.Props();
    }
}
