// Stand-in for ZXing.Windows.Compatibility.BarcodeWriter (not served): ZXing.Net encodes, ZXing.Net's pixel renderer
// draws, and the pixels are copied into a System.Drawing.Bitmap.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing.Windows.Compatibility;

public class BarcodeWriter : BarcodeWriter<Bitmap>
{
    public BarcodeWriter() => Renderer = new BitmapRenderer();
}

public class BitmapRenderer : IBarcodeRenderer<Bitmap>
{
    private readonly PixelDataRenderer _pixels = new();

    public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content) => Render(matrix, format, content, new EncodingOptions());

    public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
    {
        var data = _pixels.Render(matrix, format, content, options);
        var bitmap = new Bitmap(data.Width, data.Height, PixelFormat.Format32bppArgb);
        var bits = bitmap.LockBits(new Rectangle(0, 0, data.Width, data.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
        try
        {
            for (var row = 0; row < data.Height; row++)
                Marshal.Copy(data.Pixels, row * data.Width * 4, bits.Scan0 + row * bits.Stride, data.Width * 4);
        }
        finally
        {
            bitmap.UnlockBits(bits);
        }
        return bitmap;
    }
}
