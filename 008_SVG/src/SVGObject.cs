/*
 * Base class for every SVG emitter. It supplies unit conversion helpers and no-op virtual hooks
 * for generation and transforms, which subclasses override.
 */
#define DEBUG
using System;
using CadCore;
using Framework.CadObject;
using Geom;

namespace SVG
{
    public class SVGObject : ISVGObject
    {
        public int ToMils(int val)
        {
            // Rounds to the nearest integer using .NET's default banker's rounding, so 2.5 gives 2
            // and 3.5 gives 4.
            return (int)Math.Round(Geom.Geom.UnitToMil(val)) ;
        }

        public static int toMils(int val)
        {
            return (int)Math.Round(Geom.Geom.UnitToMil(val));
        }

        public string ToMilsStr(int val)
        {
            return ((int)Math.Round(Geom.Geom.UnitToMil(val))).ToString();
        }

        public int ToInchs(int val)
        {
            // Rounding to whole inches turns any value of half an inch or less into 0.
            return (int)Math.Round(Geom.Geom.UnitToInch(val));
        }

        public string ToInchsStr(int val)
        {
            return ((int)Math.Round(Geom.Geom.UnitToInch(val))).ToString();
        }

        public virtual string Generate() 
        {
            return "";
        }

        public virtual void Translate(int X, int Y)
        {
        }

        public virtual void Rotate(int Angle, int RX, int RY)
        {
        }

        public virtual void Scale(int SX, int SY)
        {
        }

        public virtual void Origin(int OX, int OY)
        {
        }
    }
}
