using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SharpDX.Direct3D11;

namespace WpfDX.Shapes
{
    /// <summary>
    /// A shape whose pixels come from one texture shared by all textured shapes.
    /// </summary>
    public abstract class DXTexturedShape : DXShape
    {
        public static ShaderResourceView Texture { get; private set; }

        /// <summary>
        /// Decodes the image file (relative to the current directory) into a BGRA texture on the
        /// device; false when the file is missing.
        /// </summary>
        public static bool LoadTexture(Device device, string path)
        {
            if (!File.Exists(path))
                return false;

            var frame = BitmapFrame.Create(new Uri(Path.GetFullPath(path)), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            var bitmap = new FormatConvertedBitmap(frame, PixelFormats.Pbgra32, null, 0);
            int stride = bitmap.PixelWidth * 4;
            var pixels = new byte[stride * bitmap.PixelHeight];
            bitmap.CopyPixels(pixels, stride, 0);

            var desc = new Texture2DDescription
            {
                Width = bitmap.PixelWidth,
                Height = bitmap.PixelHeight,
                MipLevels = 1,
                ArraySize = 1,
                Format = SharpDX.DXGI.Format.B8G8R8A8_UNorm,
                SampleDescription = new SharpDX.DXGI.SampleDescription(1, 0),
                Usage = ResourceUsage.Immutable,
                BindFlags = BindFlags.ShaderResource
            };
            using (var stream = SharpDX.DataStream.Create(pixels, true, false))
            using (var texture = new Texture2D(device, desc, new SharpDX.DataRectangle(stream.DataPointer, stride)))
            {
                if (Texture != null)
                    Texture.Dispose();
                Texture = new ShaderResourceView(device, texture);
            }
            return true;
        }
    }
}
