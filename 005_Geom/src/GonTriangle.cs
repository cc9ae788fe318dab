/*
 * A plain value type holding the three corner points A, B and C of a triangle.
 */
namespace Geom
{
    public struct GonTriangle
    {
        public Pnt A;
        public Pnt B;
        public Pnt C;

        public GonTriangle(Pnt a, Pnt b, Pnt c)
        {
            A = a;
            B = b;
            C = c;
        }

    }
}
