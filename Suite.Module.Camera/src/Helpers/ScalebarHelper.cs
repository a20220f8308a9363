/*
 * Draws a red scalebar with its micron label into a transparent bitmap the size of the camera
 * image, and can overlay that bitmap on a raw frame. SetScalebarSettings only records the geometry
 * and marks whether it differs from the last call. The bitmap is rebuilt lazily by
 * GetScalebarBitmap or MergeImageRawWithScalebar, and only when the settings changed. Settings
 * must therefore be set before either getter is first used.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Suite.Module.Camera.Helpers
{
    public class ScalebarHelper
    {
        private static readonly log4net.ILog Log =
        log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// True when ScalebarBitmap already matches the stored settings; the two public getters use
        /// it to decide whether to redraw.
        /// </summary>
        private bool UseCachedBitmap = false;
        private int _width;
        private int _height;
        private int _scalebarlengthum;
        private double _pixelSizeum;
        private double _magnification;
        private Bitmap ScalebarBitmap;

        public ScalebarHelper()
        {

        }
        /// <summary>
        /// Identical values keep the cached bitmap; any difference stores the new values and forces
        /// a redraw on the next get.
        /// </summary>
        public void SetScalebarSettings(int width, int height, int scalebarlengthum, double pixelSizeum, double magnification)
        {
            if (_width == width &&
                _height == height &&
                _scalebarlengthum == scalebarlengthum &&
                _pixelSizeum == pixelSizeum &&
                _magnification == magnification)
            {
                UseCachedBitmap = true;
            }
            else
            {
                UseCachedBitmap = false;
                _width = width;
                _height = height;
                _scalebarlengthum = scalebarlengthum;
                _pixelSizeum = pixelSizeum;
                _magnification = magnification;
            }
        }
        public Bitmap GetScalebarBitmap()
        {
            SynchronizeScalebarBitmapWithSettings();
            return ScalebarBitmap;
        }
        public Bitmap MergeImageRawWithScalebar(Bitmap imageRaw)
        {
            SynchronizeScalebarBitmapWithSettings();
            // The result takes the larger width and the larger height of the two images, and both
            // are drawn from the top-left corner with the scalebar on top.
            Bitmap b = new Bitmap(Math.Max(imageRaw.Width, ScalebarBitmap.Width), Math.Max(imageRaw.Height, ScalebarBitmap.Height));
            using (var g = Graphics.FromImage(b))
            {
                g.DrawImage(imageRaw, Point.Empty);
                g.DrawImage(ScalebarBitmap, Point.Empty);
            }
            return b;
        }
        private void SynchronizeScalebarBitmapWithSettings()
        {
            if (UseCachedBitmap == true)
            {
                return;
            }

            UpdateScalebarBitmap();
            UseCachedBitmap = true;

        }
        private void UpdateScalebarBitmap()
        {
            // A fully transparent 32-bit ARGB bitmap, so only the drawn bar and text cover the
            // image when merged.
            Bitmap b = new Bitmap(_width, _height, PixelFormat.Format32bppArgb);

            // Early exit
            if (_scalebarlengthum <= 0)
            {
                ScalebarBitmap = b;
                return;
            }
            Graphics gScaleBar = Graphics.FromImage(b);
            Pen redpen = new Pen(Color.Red, 10);
            SolidBrush redpenbrush = new SolidBrush(Color.Red);
            Font drawFont = new Font("Arial", 32);

            // Offset distance from bottom right
            int hoffsetdistancepixels = 80;
            // voffsetdistancepixels is applied to X and hoffsetdistancepixels to Y, so the bar's
            // right end sits 130 px from the right edge and 80 px above the bottom.
            int voffsetdistancepixels = 130;

            // Scalebar
            //  |--------|
            int scalebarlengthmicrons = _scalebarlengthum;       // Length of scalebar representation at true sample scale
            int scalebarlengthpixels = 0;
            if (_pixelSizeum == 0)
            {
                scalebarlengthpixels = 0;
                Log.Error("Attempt to divide by zero when finding the length of scalebar in pixels. Setting scalebar length to 0");
            }
            else
            {
                // Converts microns to pixels, truncates, then divides by ten in integer
                // arithmetic; e.g. 100 µm at 10x with 5 µm pixels gives 200, then 20 pixels.
                scalebarlengthpixels = (int)(scalebarlengthmicrons * _magnification / _pixelSizeum);
                scalebarlengthpixels = scalebarlengthpixels / 10;
            }
            // point4 is the fixed right end, and point3 lies scalebarlengthpixels to its left on
            // the same row.
            Point point4 = new Point(_width - voffsetdistancepixels, _height - hoffsetdistancepixels);
            Point point3 = new Point(_width - voffsetdistancepixels - scalebarlengthpixels, _height - hoffsetdistancepixels);

            gScaleBar.DrawLine(redpen, point3, point4);

            // Scalebar end marks
            //    |
            int scalebarendmarklenghtpixels = 25;
            Point point2 = new Point(_width - voffsetdistancepixels, _height - hoffsetdistancepixels - scalebarendmarklenghtpixels);
            Point point1 = new Point(_width - voffsetdistancepixels, _height - hoffsetdistancepixels + scalebarendmarklenghtpixels);
            gScaleBar.DrawLine(redpen, point2, point1);

            Point point5 = new Point(_width - voffsetdistancepixels - scalebarlengthpixels, _height - hoffsetdistancepixels - scalebarendmarklenghtpixels);
            Point point6 = new Point(_width - voffsetdistancepixels - scalebarlengthpixels, _height - hoffsetdistancepixels + scalebarendmarklenghtpixels);
            gScaleBar.DrawLine(redpen, point5, point6);

            // Writing
            //    um
            int writingdistancepixels = 50;
            // Half the bar length, so point7 is the bar's midpoint, moved 50 px down for the
            // centred label.
            int writingoffsetpixels = (point4.X - point3.X) / 2;
            Point point7 = new Point(point4.X - writingoffsetpixels, _height - hoffsetdistancepixels + writingdistancepixels);

            StringFormat centrestringformat = new StringFormat
            {
                LineAlignment = StringAlignment.Center,
                Alignment = StringAlignment.Center,
            };
            gScaleBar.DrawString(scalebarlengthmicrons.ToString() + " μm", drawFont, redpenbrush, point7, centrestringformat);

            // Cleanup
            centrestringformat.Dispose();
            drawFont.Dispose();
            redpenbrush.Dispose();
            redpen.Dispose();

            gScaleBar.Save();

            // The previous bitmap is disposed here, so a bitmap handed out earlier by
            // GetScalebarBitmap becomes unusable once the settings change.
            if (ScalebarBitmap != null)
            {
                ScalebarBitmap.Dispose();
            }
            ScalebarBitmap = b;
        }
    }
}
