// Stands in for WPF's imaging in PresentationCore in the test runs only: the bitmap that decodes a stream, the
// frame made of it and the BMP encoder, through which the camera module's AxioCam hands on its frames, done with
// System.Drawing; and the bitmap of a SequenceTool statement icon, named by its pack: URI and not decoded.
using System.Collections.Generic;
using System.IO;

namespace System.Windows.Media.Imaging
{
    public enum BitmapCacheOption
    {
        OnLoad = 1
    }

    public abstract class BitmapSource : ImageSource
    {
        internal Drawing.Bitmap Image { get; set; }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)MemberwiseClone();
        }
    }

    public sealed class BitmapImage : BitmapSource
    {
        public BitmapImage()
        {
        }

        /// <summary>A statement icon, named by its pack: URI; nothing is decoded.</summary>
        public BitmapImage(Uri uriSource)
        {
        }

        public Stream StreamSource { get; set; }

        public BitmapCacheOption CacheOption { get; set; }

        public void BeginInit()
        {
        }

        /// <summary>
        /// Decodes the stream's image at once, as OnLoad caching does, so the stream may change afterwards.
        /// </summary>
        public void EndInit()
        {
            using (var decoded = new Drawing.Bitmap(StreamSource))
                Image = new Drawing.Bitmap(decoded);
        }
    }

    public sealed class BitmapFrame : BitmapSource
    {
        public static BitmapFrame Create(BitmapSource source)
        {
            return new BitmapFrame { Image = source.Image };
        }
    }

    public abstract class BitmapEncoder
    {
        public IList<BitmapFrame> Frames { get; } = new List<BitmapFrame>();

        internal abstract Drawing.Imaging.ImageFormat Format { get; }

        public void Save(Stream stream)
        {
            foreach (var frame in Frames)
                frame.Image.Save(stream, Format);
        }
    }

    public sealed class BmpBitmapEncoder : BitmapEncoder
    {
        internal override Drawing.Imaging.ImageFormat Format => Drawing.Imaging.ImageFormat.Bmp;
    }
}
