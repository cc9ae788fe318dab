/*
 * Shows a bitmap as a WPF image that turns about its centre once a second. Spinning follows
 * visibility, and StartAnimate and StopAnimate set the _stopped flag that visibility changes
 * respect, so a stopped spinner stays still when shown again. Setting Bitmap replaces Source
 * through the same PNG conversion used for the default image.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Bitmap = System.Drawing.Bitmap;
using ImageFormat = System.Drawing.Imaging.ImageFormat;

namespace MelriRex.Controls
{
    /// <summary>
    /// A busy mark: the Bitmap (the light spinner image unless one is given) turning once a second.
    /// It turns whenever it is visible until StopAnimate is called; StartAnimate turns it again.
    /// </summary>
    public class AnimatedSpinner : Image
    {
        public static readonly DependencyProperty BitmapProperty = DependencyProperty.Register(
            "Bitmap", typeof(Bitmap), typeof(AnimatedSpinner), new PropertyMetadata(null, OnBitmapChanged));

        /// <summary>
        /// The one transform whose Angle is animated; Spin replaces or clears the animation on it.
        /// </summary>
        private readonly RotateTransform _rotate = new RotateTransform();
        private bool _stopped;

        public AnimatedSpinner()
        {
            Stretch = Stretch.Uniform;
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = _rotate;
            Source = ToImageSource(Properties.Resources.Spinner2);
            // Showing the control spins it unless stopped; hiding it removes the animation.
            IsVisibleChanged += (s, e) => Spin(IsVisible && !_stopped);
        }

        public Bitmap Bitmap
        {
            get { return (Bitmap)GetValue(BitmapProperty); }
            set { SetValue(BitmapProperty, value); }
        }

        public void StartAnimate()
        {
            _stopped = false;
            Spin(true);
        }

        public void StopAnimate()
        {
            _stopped = true;
            Spin(false);
        }

        private void Spin(bool on)
        {
            var turn = new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1)) { RepeatBehavior = RepeatBehavior.Forever };
            // A null animation removes the running one, so the angle falls back to its unanimated
            // value.
            _rotate.BeginAnimation(RotateTransform.AngleProperty, on ? turn : null);
        }

        private static void OnBitmapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AnimatedSpinner)d).Source = ToImageSource((Bitmap)e.NewValue);
        }

        private static ImageSource ToImageSource(Bitmap bitmap)
        {
            if (bitmap == null)
                return null;
            using (var stream = new MemoryStream())
            {
                // The bitmap is written into memory as PNG and rewound; OnLoad decodes it fully
                // before the using block disposes the stream.
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }
    }
}
