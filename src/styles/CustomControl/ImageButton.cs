/*
 * Extends Button with an image source and an image width and height, held as dependency properties
 * so they can be bound and styled. The static constructor registers them and sets the default
 * style key, so the template comes from the style keyed by ImageButton.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;



namespace FlashLink.styles.CustomControl
{
    public class ImageButton : Button
    {
        public static readonly DependencyProperty ImageProperty;

        public static readonly DependencyProperty ImageWidthProperty;

        public static readonly DependencyProperty ImageHeightProperty;

        static ImageButton()
        {
            ImageProperty = DependencyProperty.Register("Image", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null));

            // NaN is WPF's Auto size, so unless a width or height is set, layout sizes the image.
            ImageWidthProperty = DependencyProperty.Register("ImageWidth", typeof(double), typeof(ImageButton), new PropertyMetadata(double.NaN));

            ImageHeightProperty = DependencyProperty.Register("ImageHeight", typeof(double), typeof(ImageButton), new PropertyMetadata(double.NaN));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        public ImageSource Image
        {
            get
            {
                // The as-cast gives null when nothing is set, matching the null default.
                return GetValue(ImageProperty) as ImageSource;
            }
            set
            {
                SetValue(ImageProperty, value);
            }
        }

        public double ImageWidth
        {
            get
            {
                return (double)GetValue(ImageWidthProperty);
            }
            set
            {
                SetValue(ImageWidthProperty, value);
            }
        }

        public double ImageHeight
        {
            get
            {
                return (double)GetValue(ImageHeightProperty);
            }
            set
            {
                SetValue(ImageHeightProperty, value);
            }
        }
    }
}
