using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TrackBack.View
{
    public class AutoGreyableImage : Image
    {
        /// <summary>
        /// The static constructor runs once per type, so every instance gets the greying callback.
        /// </summary>
        static AutoGreyableImage()
        {
            Image.IsEnabledProperty.OverrideMetadata(
                typeof(AutoGreyableImage),
                new FrameworkPropertyMetadata(true, new PropertyChangedCallback(OnAutoGreyScaleImageIsEnabledPropertyChanged))
            );
        }

        private static void OnAutoGreyScaleImageIsEnabledPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {

            AutoGreyableImage image = source as AutoGreyableImage;

            // NewValue is a boxed bool for IsEnabled and is unboxed here.
            bool isEnabled = Convert.ToBoolean(args.NewValue);

            if (image != null)
            {

                // Only a bitmap source can be greyed; any other source, or none yet, stays as it is.
                if (!isEnabled && image.Source is BitmapSource)
                {
                    // the image is disabled, so create a greyed version of it and assign to the Image.Source property
                    BitmapSource colourImage = (BitmapSource)image.Source;

                    image.Source = new FormatConvertedBitmap(colourImage, System.Windows.Media.PixelFormats.Gray32Float, null, 0.0);

                    // The grey format has no alpha, so the colour image acts as an opacity mask to
                    // keep transparent areas transparent.
                    image.OpacityMask = new ImageBrush(colourImage);
                }
                else if (isEnabled)
                {
                    // re-enable the image; a source set while disabled is already in colour
                    if (image.Source is FormatConvertedBitmap)
                    {
                        image.Source = ((FormatConvertedBitmap)image.Source).Source;
                    }
                    // Drops the mask taken from the colour image once the original source is back.
                    image.OpacityMask = null;
                }

            }
        }

    }
}
