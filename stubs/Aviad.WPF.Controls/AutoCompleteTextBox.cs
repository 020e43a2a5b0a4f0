// Stand-in for Aviad.WPF.Controls (not served): its AutoCompleteTextBox, a WPF TextBox that shows
// the suggestions of its ItemsSource in a list under the box while it has the focus; a suggestion
// chosen (click, or arrow keys and Enter) becomes SelectedItem, which binds two-way, and its text
// (DisplayMemberPath) the box's text. Escape or leaving the box closes the list.
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Aviad.WPF.Controls
{
    public class AutoCompleteTextBox : TextBox
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable), typeof(AutoCompleteTextBox),
            new PropertyMetadata(null, (d, e) => ((AutoCompleteTextBox)d).list.ItemsSource = (IEnumerable)e.NewValue));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            nameof(SelectedItem), typeof(object), typeof(AutoCompleteTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private readonly ListBox list = new ListBox { MaxHeight = 200 };
        private readonly Popup popup;

        /// <summary>The text is being set from a choice, not typed.</summary>
        private bool isChoosing;

        /// <summary>After a choice the list stays closed until the user types again.</summary>
        private bool isChosen;

        public AutoCompleteTextBox()
        {
            popup = new Popup
            {
                Child = list,
                PlacementTarget = this,
                Placement = PlacementMode.Bottom,
                StaysOpen = true,
            };
            list.SetBinding(MinWidthProperty, new System.Windows.Data.Binding(nameof(ActualWidth)) { Source = this });
            ((INotifyCollectionChanged)list.Items).CollectionChanged += (s, e) => UpdatePopup();
            // Handled before the item takes the focus, so the box keeps it.
            list.PreviewMouseLeftButtonDown += List_PreviewMouseLeftButtonDown;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>The property of an item that the list and the box show (one name, as the share window sets it).</summary>
        public string DisplayMemberPath
        {
            get => list.DisplayMemberPath;
            set => list.DisplayMemberPath = value;
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (!isChoosing)
            {
                isChosen = false;
                UpdatePopup();
            }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            UpdatePopup();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            popup.IsOpen = false;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (popup.IsOpen)
            {
                switch (e.Key)
                {
                    case Key.Down:
                        list.SelectedIndex = System.Math.Min(list.SelectedIndex + 1, list.Items.Count - 1);
                        list.ScrollIntoView(list.SelectedItem);
                        e.Handled = true;
                        break;
                    case Key.Up:
                        list.SelectedIndex = System.Math.Max(list.SelectedIndex - 1, 0);
                        list.ScrollIntoView(list.SelectedItem);
                        e.Handled = true;
                        break;
                    case Key.Enter when list.SelectedItem != null:
                        Choose(list.SelectedItem);
                        e.Handled = true;
                        break;
                    case Key.Escape:
                        popup.IsOpen = false;
                        e.Handled = true;
                        break;
                }
            }

            base.OnPreviewKeyDown(e);
        }

        private void List_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            for (var d = e.OriginalSource as DependencyObject; d != null && d != list; d = VisualTreeHelper.GetParent(d))
            {
                if (d is ListBoxItem item)
                {
                    Choose(list.ItemContainerGenerator.ItemFromContainer(item));
                    e.Handled = true;
                    return;
                }
            }
        }

        private void UpdatePopup()
        {
            popup.IsOpen = !isChosen && IsKeyboardFocusWithin && list.HasItems;
        }

        /// <summary>The chosen item goes to SelectedItem, then its text into the box.</summary>
        private void Choose(object item)
        {
            isChosen = true;
            popup.IsOpen = false;
            SelectedItem = item;
            isChoosing = true;
            try
            {
                Text = TextOf(item);
                CaretIndex = Text.Length;
            }
            finally
            {
                isChoosing = false;
            }
        }

        /// <summary>The item's DisplayMemberPath property as text.</summary>
        private string TextOf(object item)
        {
            return item.GetType().GetProperty(DisplayMemberPath)?.GetValue(item)?.ToString() ?? "";
        }
    }
}
