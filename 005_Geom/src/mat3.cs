/*
 * Provides a 3x3 double matrix for 2D affine transforms, where a point is treated as the row (x,
 * y, 1) and multiplied on the left. Builders make rotation, scale and translation matrices, the *
 * operator composes them, and Transform maps points or rectangles back to integer coordinates.
 * Inverse divides the adjoint by the determinant, and both are built from Minor.
 */
using System;
using System.Linq;

namespace Geom
{
    public class Mat3
    {
        //
        // r[0,0], r[0,1], r[0,2]
        // r[1,0], r[1,1], r[1,2]
        // r[2,0], r[2,1], r[2,2]
        //
        public Double[,] M = new Double[3, 3];

        public Mat3()
        {
            Identity();
        }

        // copy constructor
        public Mat3(Mat3 rhs)
        {
            // Array.Copy treats both 3x3 arrays as nine row-major elements and fills the already
            // allocated M, so the copy shares no storage with rhs.
            Array.Copy(rhs.M, M, 9); // 9 = size of array to copy
        }

        // constructor from src
        public Mat3(double m00, double m01, double m02,
                     double m10, double m11, double m12,
                     double m20, double m21, double m22)
        {
            M[0, 0] = m00;
            M[0, 1] = m01;
            M[0, 2] = m02;

            M[1, 0] = m10;
            M[1, 1] = m11;
            M[1, 2] = m12;

            M[2, 0] = m20;
            M[2, 1] = m21;
            M[2, 2] = m22;
        }

        // assignment from src

        public void Assign(double m00, double m01, double m02,
                      double m10, double m11, double m12,
                      double m20, double m21, double m22)
        {
            M[0, 0] = m00;
            M[0, 1] = m01;
            M[0, 2] = m02;

            M[1, 0] = m10;
            M[1, 1] = m11;
            M[1, 2] = m12;

            M[2, 0] = m20;
            M[2, 1] = m21;
            M[2, 2] = m22;
        }

        // multiplication (by a matrix or scalar)

        public static Mat3 operator *(Mat3 lhs, Mat3 rhs)
        {
            // Entry (i, j) is row i of lhs dotted with column j of rhs, so with row vectors
            // Scale(...) * Translate(...) scales first and then translates.
            return new Mat3(
                Rcd(lhs, rhs, 0, 0), Rcd(lhs, rhs, 0, 1), Rcd(lhs, rhs, 0, 2),
                Rcd(lhs, rhs, 1, 0), Rcd(lhs, rhs, 1, 1), Rcd(lhs, rhs, 1, 2),
                Rcd(lhs, rhs, 2, 0), Rcd(lhs, rhs, 2, 1), Rcd(lhs, rhs, 2, 2)
            );
        }

        public static Mat3 operator *(Mat3 lhs, double d)
        {
            return new Mat3(
                lhs[0, 0] * d, lhs[0, 1] * d, lhs[0, 2] * d,
                lhs[1, 0] * d, lhs[1, 1] * d, lhs[1, 2] * d,
                lhs[2, 0] * d, lhs[2, 1] * d, lhs[2, 2] * d
            );
        }

        // cell accessor (row, col)
        public double this[int i, int j]
        {
            get => M[i, j];
            set => M[i, j] = value;
        }

        // row-col-dot

        public static double Rcd(Mat3 A, Mat3 B, int i, int j)
        {
            // Example: for Scale(2, 3) times Translate(5, 7), the entry at (2, 0) is 0*1 + 0*0 +
            // 1*5 = 5.
            return A[i, 0] * B[0, j] + A[i, 1] * B[1, j] + A[i, 2] * B[2, j];
        }

        public static double Minor(Mat3 A, int r0, int r1, int c0, int c1)
        {
            // Determinant of the 2x2 submatrix taken from rows r0, r1 and columns c0, c1.
            return A[r0, c0] * A[r1, c1] - A[r1, c0] * A[r0, c1];
        }

        // other operations

        public void Identity()
        {
            M[0, 0] = M[1, 1] = M[2, 2] = 1.0f;
            M[0, 1] = M[0, 2] = M[1, 0] = M[1, 2] = M[2, 0] = M[2, 1] = 0.0f;
        }

        public double Determinant()
        {
            // Cofactor expansion along row 0, with the middle term subtracted.
            return M[0, 0] * Minor(this, 1, 2, 1, 2)
                 - M[0, 1] * Minor(this, 1, 2, 0, 2)
                 + M[0, 2] * Minor(this, 1, 2, 0, 1);
        }

        public Mat3 Transpose()
        {
            return new Mat3(
                M[0, 0], M[1, 0], M[2, 0],
                M[0, 1], M[1, 1], M[2, 1],
                M[0, 2], M[1, 2], M[2, 2]
                );
        }

        public Boolean IsSingular()
        {
            Double d = Determinant();
            // Geom.AboutZero sets the tolerance, so Inverse also refuses nearly singular matrices.
            return Geom.AboutZero(d);
        }

        public Mat3 Adjoint()
        {
            // Each entry is the signed minor of the transposed position, which makes this the
            // transpose of the cofactor matrix.
            return new Mat3(
                Minor(this, 1, 2, 1, 2), -Minor(this, 0, 2, 1, 2), Minor(this, 0, 1, 1, 2),
                -Minor(this, 1, 2, 0, 2), Minor(this, 0, 2, 0, 2), -Minor(this, 0, 1, 0, 2),
                Minor(this, 1, 2, 0, 1), -Minor(this, 0, 2, 0, 1), Minor(this, 0, 1, 0, 1)
                );
        }

        public Mat3 Inverse()
        {
            if (IsSingular())
            {
                throw new Exception("Singular matrix");
            }
            // Example: Scale(2, 4) has determinant 8 and adjoint diag(4, 2, 8), so the result is
            // Scale(0.5, 0.25).
            return Adjoint() * (1 / Determinant());
        }

        // builders (transformational utilities)

        public static Mat3 Rotate(double angle)
        {
            // The angle is in degrees; Rotate(90) gives a cosine only near 0, and Transform still
            // maps (1, 0) to (0, 1) after its int cast.
            double si = Math.Sin(Geom.DegreesToRadians(angle));
            double co = Math.Cos(Geom.DegreesToRadians(angle));
            return new Mat3(
                co, si, 0.0,
                -si, co, 0.0,
                0.0, 0.0, 1.0
                );
        }

        public static Mat3 Scale(double x, double y)
        {
            return new Mat3(
                x, 0.0, 0.0,
                0.0, y, 0.0,
                0.0, 0.0, 1.0
                );
        }

        public static Mat3 Translate(double x, double y)
        {
            // The offsets go in the bottom row because the point's implicit third coordinate of 1
            // multiplies that row.
            return new Mat3(
                1.0, 0.0, 0.0,
                0.0, 1.0, 0.0,
                x, y, 1.0
                );
        }

        // Point-Matrix multiply

        // NOTE: (v * M) * m

        public Pnt Transform(Pnt v)
        {
            // Casting to int truncates toward zero, so 2.9 becomes 2 and -2.9 becomes -2.
            return new Pnt(
                (int)(v.X * M[0, 0] + v.Y * M[1, 0] + M[2, 0]),
                (int)(v.X * M[0, 1] + v.Y * M[1, 1] + M[2, 1]));
        }

        // rct to rct transforms only

        public Rct Transform(Rct r)
        {
            // Only corners (Left, Bottom) and (Right, Top) are mapped, so the box built from their
            // images matches the mapped rectangle only for scales, translations and quarter-turn
            // rotations.
            Pnt s = Transform(new Pnt(r.Left, r.Bottom));
            Pnt b = Transform(new Pnt(r.Right, r.Top));
            Rct rct = new Rct(s, b);
            rct.Sanitize();
            return rct;
        }
    }
}
