/*
 * A textured polygon whose constructors pass straight to DXTexturedPoly. Init must run with a
 * Direct3D device to load its texture from a relative path, and it throws FileNotFoundException
 * when LoadTexture reports failure.
 */
namespace WpfDX.Shapes
{
    public class DXLinesFilledPoly : DXTexturedPoly
    {
        public static void Init(SharpDX.Direct3D11.Device device)
        {
            if (!LoadTexture(device, @"Textures\CopperKeepout.png"))
                throw new System.IO.FileNotFoundException("Copper keepout texture not found");
        }

        public DXLinesFilledPoly(int id, Geom.Poly poly, int colorIdx, int layer = 0)
            : this(id, 0, poly, colorIdx, layer) { }

        public DXLinesFilledPoly(int id, int idx, Geom.Poly poly, int colorIdx, int layer = 0)
            : base(id, idx, poly, colorIdx, layer)
        { }
    }
}
