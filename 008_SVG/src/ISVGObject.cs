/*
 * Contract for SVG emitters: produce markup, take transform parameters, and remap coordinates to
 * the page origin.
 */
using CadCore;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;

namespace SVG
{
    interface ISVGObject
    {
        string Generate();
        void Translate(int X, int Y);
        void Rotate(int Angle, int RX, int RY);
        void Scale(int SX, int SY);
        void Origin(int OX, int OY);
    }
}
