/*
 * Carries a CadColor for colour-change events; the value is fixed once constructed.
 */
using System;

namespace MelriRex.Widgets
{
    public class ColorEventArgs:EventArgs
    {
        public CadCore.CadColor Color
        {
            get;
            private set;
        }

        public ColorEventArgs(CadCore.CadColor color)
        {
            this.Color = color;
        }
    }

}
