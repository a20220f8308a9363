/*
 * Renders a WPF element into a bitmap at its current on-screen size. The bitmap is then saved as a
 * PNG file chosen in a save dialog, or put on the clipboard.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace Suite.Utilities
{
    /// <summary>
    ///     Exports what an element shows as a picture, to a png file or to the clipboard.
    /// </summary>
    public class ImageExporter
    {
        public void ExportUiElement(FrameworkElement element)
        {
            var saveFileDialog = new SaveFileDialog { Title = "Export as image", DefaultExt = ".png", Filter = "PNG image (*.png)|*.png" };
            // ShowDialog returns a nullable bool, and both cancel (false) and null skip the
            // export.
            if (saveFileDialog.ShowDialog() != true)
            {
                return;
            }

            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(Render(element)));
            // File.Create overwrites an existing file of that name.
            using (var stream = File.Create(saveFileDialog.FileName))
            {
                encoder.Save(stream);
            }
        }

        public void ExportUIiElementToClipboard(FrameworkElement element)
        {
            Clipboard.SetImage(Render(element));
        }

        private static BitmapSource Render(FrameworkElement element)
        {
            // Takes the element's laid-out size with fractions truncated. 96 dpi maps one
            // device-independent unit to one pixel.
            var bitmap = new RenderTargetBitmap((int)element.ActualWidth, (int)element.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);
            return bitmap;
        }
    }
}
