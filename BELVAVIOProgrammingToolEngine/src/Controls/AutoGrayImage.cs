/*
 * Image that shows a bitmap in colour while enabled and a grayscale copy while disabled. Setting
 * AutoGraySource rebuilds the gray copy, and both that change and each IsEnabled change run one
 * handler. That handler picks Source from the current IsEnabled state, so the two can be set in
 * either order.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SequenceTool.Controls
{
    public class AutoGrayImage : Image
    {
        public static readonly DependencyProperty AutoGraySourceProperty =
            DependencyProperty.Register("AutoGraySource",
                                        typeof(BitmapSource),
                                        typeof(AutoGrayImage),
                                        new PropertyMetadata(null, OnAutoGraySourceChanged));
        /// <summary>
        /// Gray copy of AutoGraySource, rebuilt whenever that property changes, and null when no
        /// source is set.
        /// </summary>
        private FormatConvertedBitmap grayedImage;

        public AutoGrayImage()
        {
            IsEnabledChanged += AutoGrayImage_IsEnabledChanged;
        }

        void AutoGrayImage_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Source = IsEnabled ? AutoGraySource : grayedImage;
        }

        public BitmapSource AutoGraySource
        {
            get { return (BitmapSource)GetValue(AutoGraySourceProperty); }
            set { SetValue(AutoGraySourceProperty, value); }
        }

        private static void OnAutoGraySourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AutoGrayImage autoGrayImage = sender as AutoGrayImage;

            if (autoGrayImage.AutoGraySource == null)
            {
                autoGrayImage.grayedImage = null;
            }
            else
            {
                autoGrayImage.grayedImage = new FormatConvertedBitmap(autoGrayImage.AutoGraySource,
                                                                      PixelFormats.Gray8,
                                                                      null,
                                                                      0);
                // Gray8 has no alpha channel, so the original bitmap is used as an opacity mask to
                // keep its transparent areas transparent in the gray copy.
                autoGrayImage.OpacityMask = new ImageBrush(autoGrayImage.AutoGraySource);
            }

            // Reapplies Source at once; the handler ignores its arguments, so empty event args are
            // enough.
            autoGrayImage.AutoGrayImage_IsEnabledChanged(autoGrayImage, new DependencyPropertyChangedEventArgs());
        }
    }
}
