using System.Windows;

namespace DorviVio.Windows.Explorer.Extensions
{
    /// <summary>
    /// Deriving from Freezable lets the proxy live in a Resources dictionary and still inherit the
    /// DataContext, so elements outside the visual tree can bind through Data.
    /// </summary>
    public class BindingProxy : Freezable
    {
        #region Overrides of Freezable

        protected override Freezable CreateInstanceCore()
        {
            // Freezable calls this to create copies, so it must return this same type.
            return new BindingProxy();
        }
        #endregion
        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Data.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));
    }

}
