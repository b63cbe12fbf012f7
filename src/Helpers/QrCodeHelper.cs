using System;
using System.IO;
using System.Windows.Media.Imaging;
using ZXing.Windows.Compatibility;

namespace LandaDex.Helpers
{
    public static class QrCodeHelper
    {
        public static BitmapImage GenerateQrCode(string text, int width = 300, int height = 300)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(text))
                    return null;

                // Width and height are the pixel size of the rendered bitmap, and Margin sets the
                // quiet zone around the code.
                var writer = new BarcodeWriter
                {
                    Format = ZXing.BarcodeFormat.QR_CODE,
                    Options = new ZXing.Common.EncodingOptions
                    {
                        Width = width,
                        Height = height,
                        Margin = 1,
                        PureBarcode = false
                    }
                };

                // The System.Drawing bitmap returned by writer.Write is disposed when this block
                // ends, so it is first copied out as PNG bytes.
                using (var bitmap = writer.Write(text))
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
                        // Save leaves the stream positioned at its end, so without this rewind
                        // BitmapImage would read no data.
                        memoryStream.Position = 0;

                        var bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.StreamSource = memoryStream;
                        // OnLoad makes EndInit read the whole stream immediately, so the image
                        // stays valid after the using block disposes memoryStream.
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.EndInit();
                        // Freezing makes the image read-only so it can be used on threads other
                        // than the one that created it, which the Task.Run wrappers rely on.
                        bitmapImage.Freeze();

                        return bitmapImage;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static async System.Threading.Tasks.Task<BitmapImage> GenerateQrCodeFromUrlAsync(string url)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(url))
                    return null;

                // A new HttpClient is created and disposed on every call.
                using (var httpClient = new System.Net.Http.HttpClient())
                {
                    // A non-success HTTP status makes GetByteArrayAsync throw; the catch below
                    // turns that into null.
                    var imageBytes = await httpClient.GetByteArrayAsync(url);

                    using (var memoryStream = new MemoryStream(imageBytes))
                    {
                        var bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.StreamSource = memoryStream;
                        // As in GenerateQrCode, OnLoad decodes the image now, before memoryStream
                        // is disposed.
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.EndInit();
                        bitmapImage.Freeze();

                        return bitmapImage;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static BitmapImage GenerateQrCodeFromUrl(string url)
        {
            try
            {
                // Task.Run moves the async work to a thread-pool thread, so its continuations do
                // not need the caller's context while GetResult blocks the caller until the
                // download finishes.
                return System.Threading.Tasks.Task.Run(() => GenerateQrCodeFromUrlAsync(url)).GetAwaiter().GetResult();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool IsQrCodeUrl(string qrCode)
        {
            if (string.IsNullOrWhiteSpace(qrCode))
                return false;

            return qrCode.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || 
                   qrCode.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
        }

        public static async System.Threading.Tasks.Task<BitmapImage> GenerateQrCodeSmartAsync(string qrCode, int width = 300, int height = 300)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(qrCode))
                    return null;

                // A URL is treated as a link to a ready-made image and downloaded, so width and
                // height are ignored on this branch.
                if (IsQrCodeUrl(qrCode))
                {
                    return await GenerateQrCodeFromUrlAsync(qrCode);
                }
                else
                {
                    return GenerateQrCode(qrCode, width, height);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static BitmapImage GenerateQrCodeSmart(string qrCode, int width = 300, int height = 300)
        {
            try
            {
                // Uses the same blocking pattern as GenerateQrCodeFromUrl.
                return System.Threading.Tasks.Task.Run(() => GenerateQrCodeSmartAsync(qrCode, width, height)).GetAwaiter().GetResult();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
