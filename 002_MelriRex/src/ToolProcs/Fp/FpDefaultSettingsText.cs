/*
 * Keeps default text settings, starting on the top layer with 0.01 inch line width, 0.1 inch
 * height, no rotation and no mirroring.
 */
using Framework.CadObject;
using Geom;

namespace MelriRex.ToolProcs.Fp
{
    public class FpDefaultSettingsText
    {
        public Layer Layer = Layer.Top;
        public int LineWidth = Geom.Geom.InchToUnit(.01);
        public int TextHeight = Geom.Geom.InchToUnit(.1);
        public double Rotation = 0;
        public bool Mirror = false;

        /// <summary>
        /// Overwrites all five fields from the given text, including its Mirrored flag.
        /// </summary>
        public void RememberSettings(PcbText text)
        {
            TextHeight = text.TextHeight;
            LineWidth = text.LineWidth;
            Layer = text.Layer;
            Rotation = text.Rotation;
            Mirror = text.Mirrored;
        }
    }
}
