using System;
using System.Collections.Generic;
using System.Linq;
using CadCore;
using Geom;
using SharpDX;

namespace WpfDX
{
    /// <summary>
    /// Conversions between CAD values and DX values. One DX coordinate unit is one mil, as
    /// DX2DSceneBase.ScreenToUnits reads it back; Z units (layers, Z indices) are hundredths of a
    /// DX unit.
    /// </summary>
    public static class DXExtensions
    {
        private const float LayerScale = 0.01f;

        public static float ToDXCoord(this int units)
        {
            return (float)Geom.Geom.UnitToMil(units);
        }

        public static RectangleF ToDXCoord(this Rct rect)
        {
            return new RectangleF(rect.Left.ToDXCoord(), rect.Bottom.ToDXCoord(), rect.Width.ToDXCoord(), rect.Height.ToDXCoord());
        }

        /// <summary>
        /// X and Y are the rectangle's left and bottom, as the shapes build their bounds.
        /// </summary>
        public static Rct ToCADCoord(this RectangleF rect)
        {
            return new Rct(Geom.Geom.MilToUnit(rect.X), Geom.Geom.MilToUnit(rect.Y),
                Geom.Geom.MilToUnit(rect.X + rect.Width), Geom.Geom.MilToUnit(rect.Y + rect.Height));
        }

        public static float ToDXLayer(this int layer)
        {
            return layer * LayerScale;
        }

        /// <summary>
        /// A DX length in Z units, the inverse of ToDXLayer: with the board thickness it gives the
        /// Z index of the board's far face.
        /// </summary>
        public static int ToZCoord(this float dx)
        {
            return (int)Math.Round(dx / LayerScale);
        }

        public static Vector2 ToVector2(this Pnt p)
        {
            return new Vector2(p.X.ToDXCoord(), p.Y.ToDXCoord());
        }

        public static Vector2 ToVector2(this Vector4 v)
        {
            return new Vector2(v.X, v.Y);
        }

        /// <summary>
        /// Degrees to radians.
        /// </summary>
        public static float ToRadian(this double degrees)
        {
            return (float)Geom.Geom.DegreesToRadians(degrees);
        }

        /// <summary>
        /// Number of points in all outlines together.
        /// </summary>
        public static int TotalCount(this List<List<Pnt>> outlines)
        {
            return outlines.Sum(o => o.Count);
        }

        public static Color4 ToDXColor(this CadColor color)
        {
            return new Color4(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
        }
    }
}
