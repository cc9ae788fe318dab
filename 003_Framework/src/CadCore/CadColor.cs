using System;
using System.Globalization;
using System.Windows.Media;

namespace CadCore
{
    /// <summary>
    /// An ARGB colour held by props and objects. ToString writes "#AARRGGBB", which Parse reads
    /// back, so colour props round-trip through files.
    /// </summary>
    public struct CadColor
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static CadColor White
        {
            get { return new CadColor(255, 255, 255, 255); }
        }

        /// <summary>
        /// Takes int or byte arguments; each is taken modulo 256.
        /// </summary>
        public CadColor(int a, int r, int g, int b) : this()
        {
            A = (byte)a;
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
        }

        public CadColor(Color color) : this(color.A, color.R, color.G, color.B)
        {
        }

        /// <summary>
        /// Unpacks a 0xAARRGGBB value, the inverse of ToUInt32.
        /// </summary>
        public CadColor(uint argb) : this((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb)
        {
        }

        /// <summary>
        /// Packs the colour as 0xAARRGGBB, the pixel layout of a Bgra32 bitmap.
        /// </summary>
        public uint ToUInt32()
        {
            return ((uint)A << 24) | ((uint)R << 16) | ((uint)G << 8) | B;
        }

        public Color ToSilverlightColor()
        {
            return Color.FromArgb(A, R, G, B);
        }

        public SolidColorBrush ToSolidBrush()
        {
            return new SolidColorBrush(ToSilverlightColor());
        }

        /// <summary>
        /// Compares the colour channels only; alpha is ignored.
        /// </summary>
        public bool RGBEquals(CadColor other)
        {
            return R == other.R && G == other.G && B == other.B;
        }

        public override string ToString()
        {
            return "#" + ToUInt32().ToString("X8", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads "#AARRGGBB" as ToString writes it; "#RRGGBB" is taken as opaque. Anything else
        /// throws FormatException.
        /// </summary>
        public static CadColor Parse(string s)
        {
            string hex = s.Trim().TrimStart('#');
            uint argb;
            if ((hex.Length != 8 && hex.Length != 6) ||
                !uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out argb))
            {
                throw new FormatException("Bad colour value: " + s);
            }
            if (hex.Length == 6)
            {
                argb |= 0xFF000000;
            }
            return new CadColor(argb);
        }

        public static bool operator ==(CadColor c1, CadColor c2)
        {
            return c1.ToUInt32() == c2.ToUInt32();
        }

        public static bool operator !=(CadColor c1, CadColor c2)
        {
            return !(c1 == c2);
        }

        public override bool Equals(object obj)
        {
            return obj is CadColor && this == (CadColor)obj;
        }

        public override int GetHashCode()
        {
            return (int)ToUInt32();
        }
    }
}
