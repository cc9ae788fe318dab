/*
 * Keeps default pad settings, starting as a round 0.055 by 0.055 inch pad on the top layer with
 * zero drill and rotation.
 */
using Framework.CadObject;
using Geom;

namespace MelriRex.ToolProcs.Fp
{
    public class FpDefaultSettingsPad
    {
        public int Width = Geom.Geom.InchToUnit(.055);
        public int Height = Geom.Geom.InchToUnit(.055);
        public int Drill = Geom.Geom.InchToUnit(.0);
        public Layer Layer = Layer.Top;
        public bool IsRound = true;
        public double Rotation = 0.0;

        /// <summary>
        /// Overwrites all six fields from the given pad, so the defaults then match it exactly.
        /// </summary>
        public void RememberSettings(Pad pad)
        {
            Width = pad.Width;
            Height = pad.Height;
            Drill = pad.Drill;
            Rotation = pad.Rotation;
            IsRound = pad.IsRound;
            Layer = pad.Layer;
        }
    }
}
