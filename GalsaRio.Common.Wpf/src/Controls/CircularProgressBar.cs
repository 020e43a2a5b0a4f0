/*
 * A progress bar that turns its value into an animated Angle in degrees, with StrokeThickness and
 * Text as extra properties for its template. Each ValueChanged starts a 500 ms animation from the
 * current Angle to the angle for the new value, and this replaces any animation still running.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace GalsaRio.Common.Wpf.Controls
{
    public class CircularProgressBar : ProgressBar
    {
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(CircularProgressBar), new PropertyMetadata((double)0));

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(CircularProgressBar), new PropertyMetadata((double)10));

        public  static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(CircularProgressBar), new PropertyMetadata(""));

        public CircularProgressBar()
        {
            
            ValueChanged += CircularProgressBar_ValueChanged;
        }

        private void CircularProgressBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            CircularProgressBar c = (sender as CircularProgressBar);

            double startVal = c.Angle;
            // Maps the value onto 0 to 359.999 degrees, so Value 25 of Maximum 100 gives 89.99975.
            // Minimum is not used: Value 25 with Minimum 20 still gives about 90 degrees.
            double endVal = e.NewValue / c.Maximum * 359.999;

            DoubleAnimation _da = new DoubleAnimation(startVal, endVal, TimeSpan.FromMilliseconds(500));
            // SnapshotAndReplace starts from the current animated value, so quick successive
            // changes carry on smoothly instead of jumping back. While the animation holds Angle,
            // a local value set on it is not shown.
            c.BeginAnimation(AngleProperty, _da, HandoffBehavior.SnapshotAndReplace);
        }

        /// <summary>
        /// The value-change handler reads this as its starting point, so it reflects the
        /// animation's current value rather than the last target.
        /// </summary>
        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
