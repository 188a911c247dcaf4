// Stands in for Silverlight's System.Windows.Controls (runtime and SDK controls) and the button
// bases of System.Windows.Controls.Primitives: plain property holders, no templates and no layout.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Silverlight.Hosting;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;
        public double FontSize { get; set; } = 11;
        public Brush Background { get; set; }

        /// <summary>
        /// Always returns true and ignores IsEnabled and whether the control is in an open tree,
        /// unlike Silverlight, where Focus returns false for a control that cannot take focus; here
        /// focus moves and LostFocus then GotFocus are raised whenever the control was not already
        /// focused.
        /// </summary>
        public bool Focus()
        {
            var old = Plugin.focused;
            if (old == this) return true;
            Plugin.focused = this;
            old?.RaiseLostFocus();
            RaiseGotFocus();
            return true;
        }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        object content;
        public object Content
        {
            get => content;
            set { Orphan(content, this); content = value; Adopt(value, this); }
        }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        UIElement content;
        public UIElement Content
        {
            get => content;
            set { Orphan(content, this); content = value; Adopt(value, this); }
        }
    }

    public class ChildWindow : ContentControl
    {
        bool? dialogResult;
        public object Title { get; set; }
        public event EventHandler Closed;

        public bool? DialogResult
        {
            get => dialogResult;
            // Setting a result closes the window at once, and Closed is raised only if the window
            // was open; Silverlight's ChildWindow first raises a Closing event that can cancel the
            // close, which this stub does not have.
            set { dialogResult = value; if (Plugin.openWindows.Remove(this)) Closed?.Invoke(this, EventArgs.Empty); }
        }

        public void Show()
        {
            if (!Plugin.openWindows.Contains(this)) Plugin.openWindows.Add(this);
            RaiseLoaded();
        }
    }

    [ContentProperty("Children")]
    public abstract class Panel : FrameworkElement
    {
        protected Panel() => Children = new UIElementCollection(this);
        public UIElementCollection Children { get; }
        public Brush Background { get; set; }
    }

    public sealed class UIElementCollection : Collection<UIElement>
    {
        readonly DependencyObject owner;
        internal UIElementCollection(DependencyObject owner) => this.owner = owner;
        protected override void InsertItem(int index, UIElement item) { base.InsertItem(index, item); FrameworkElement.Adopt(item, owner); }
        protected override void SetItem(int index, UIElement item) { FrameworkElement.Orphan(this[index], owner); base.SetItem(index, item); FrameworkElement.Adopt(item, owner); }
        protected override void RemoveItem(int index) { var item = this[index]; base.RemoveItem(index); FrameworkElement.Orphan(item, owner); }
        protected override void ClearItems() { var old = this.ToList(); base.ClearItems(); foreach (var e in old) FrameworkElement.Orphan(e, owner); }
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = new DependencyProperty("Left", 0.0);
        public static readonly DependencyProperty TopProperty = new DependencyProperty("Top", 0.0);
        public static readonly DependencyProperty ZIndexProperty = new DependencyProperty("ZIndex", 0);
        public static double GetLeft(UIElement element) => (double)element.GetValue(LeftProperty);
        public static void SetLeft(UIElement element, double length) => element.SetValue(LeftProperty, length);
        public static double GetTop(UIElement element) => (double)element.GetValue(TopProperty);
        public static void SetTop(UIElement element, double length) => element.SetValue(TopProperty, length);
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = new DependencyProperty("Row", 0);
        public static readonly DependencyProperty ColumnProperty = new DependencyProperty("Column", 0);
        public static readonly DependencyProperty RowSpanProperty = new DependencyProperty("RowSpan", 1);
        public static readonly DependencyProperty ColumnSpanProperty = new DependencyProperty("ColumnSpan", 1);
        public RowDefinitionCollection RowDefinitions { get; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; } = new ColumnDefinitionCollection();
        public static int GetRow(FrameworkElement element) => (int)element.GetValue(RowProperty);
        public static void SetRow(FrameworkElement element, int value) => element.SetValue(RowProperty, value);
        public static int GetColumn(FrameworkElement element) => (int)element.GetValue(ColumnProperty);
        public static void SetColumn(FrameworkElement element, int value) => element.SetValue(ColumnProperty, value);
        public static int GetRowSpan(FrameworkElement element) => (int)element.GetValue(RowSpanProperty);
        public static void SetRowSpan(FrameworkElement element, int value) => element.SetValue(RowSpanProperty, value);
        public static int GetColumnSpan(FrameworkElement element) => (int)element.GetValue(ColumnSpanProperty);
        public static void SetColumnSpan(FrameworkElement element, int value) => element.SetValue(ColumnSpanProperty, value);
    }

    public sealed class RowDefinition : DependencyObject
    {
        public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public sealed class ColumnDefinition : DependencyObject
    {
        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public sealed class RowDefinitionCollection : Collection<RowDefinition> { }
    public sealed class ColumnDefinitionCollection : Collection<ColumnDefinition> { }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; } = Orientation.Vertical;
    }

    public enum Orientation { Vertical = 0, Horizontal = 1 }

    [ContentProperty("Child")]
    public sealed class Border : FrameworkElement
    {
        UIElement child;
        public UIElement Child
        {
            get => child;
            set { Orphan(child, this); child = value; Adopt(value, this); }
        }
        public Brush BorderBrush { get; set; }
        public Thickness BorderThickness { get; set; }
        public Brush Background { get; set; }
        public Thickness Padding { get; set; }
    }

    public sealed class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
        public FontWeight FontWeight { get; set; } = FontWeights.Normal;
        public double FontSize { get; set; } = 11;
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
        public bool IsReadOnly { get; set; }
        public bool AcceptsReturn { get; set; }
        public TextWrapping TextWrapping { get; set; } = TextWrapping.NoWrap;
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; } = ScrollBarVisibility.Hidden;
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; } = ScrollBarVisibility.Hidden;
        /// <summary>
        /// Does nothing here, unlike Silverlight, where SelectAll selects the whole text of the
        /// box.
        /// </summary>
        public void SelectAll() { }

        // The caret and editing keys are the text box's own: their KeyDown does not reach handlers.
        internal override void OnKeyDownClass(KeyEventArgs e)
        {
            bool ctrl = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            switch (e.Key)
            {
                case Key.Left: case Key.Right: case Key.Up: case Key.Down: case Key.Delete:
                    e.Handled = true; break;
                case Key.Enter: if (AcceptsReturn) e.Handled = true; break;
                case Key.A: case Key.C: case Key.V:
                    if (ctrl) e.Handled = true; break;
            }
        }
    }

    public enum ScrollBarVisibility { Disabled = 0, Auto = 1, Hidden = 2, Visible = 3 }

    public class Button : ButtonBase { }

    public class CheckBox : ToggleButton { }

    public class RadioButton : ToggleButton
    {
        public string GroupName { get; set; }

        // Checking one unchecks the others of its group: same GroupName under the same XAML root,
        // or, without a GroupName, the same parent.
        internal override void OnIsCheckedChanged()
        {
            if (IsChecked != true) return;
            IEnumerable<RadioButton> peers;
            if (string.IsNullOrEmpty(GroupName))
                peers = Parent == null ? Enumerable.Empty<RadioButton>()
                    : Plugin.Children(Parent).OfType<RadioButton>().Where(r => string.IsNullOrEmpty(r.GroupName));
            else
            {
                var root = ScopeRoot(this);
                peers = Descendants(root).OfType<RadioButton>().Where(r => r.GroupName == GroupName && ScopeRoot(r) == root);
            }
            foreach (var r in peers.ToList())
                if (r != this && r.IsChecked == true) r.IsChecked = false;
        }

        static DependencyObject ScopeRoot(FrameworkElement e)
        {
            DependencyObject d = e;
            while (!(d is FrameworkElement fe && fe.NameScope != null) && d is FrameworkElement f && f.Parent != null) d = f.Parent;
            return d;
        }

        static IEnumerable<DependencyObject> Descendants(DependencyObject d) =>
            Plugin.Children(d).SelectMany(c => new[] { c }.Concat(Descendants(c)));
    }

    public class TabItem : ContentControl
    {
        public object Header { get; set; }
    }

    public sealed class ScrollViewer : ContentControl
    {
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; } = ScrollBarVisibility.Disabled;
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; } = ScrollBarVisibility.Visible;
    }

    public class GridSplitter : Control { }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;
        internal void RaiseClick() => Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
    }

    public class ToggleButton : ButtonBase
    {
        bool? isChecked = false;
        public bool? IsChecked
        {
            get => isChecked;
            set { if (isChecked == value) return; isChecked = value; OnIsCheckedChanged(); }
        }
        internal virtual void OnIsCheckedChanged() { }
    }
}
