// Stands in for the browser plug-in's side of Silverlight: it starts the application, keeps the
// input state (focus, mouse capture, pressed element, modifiers), the open child windows and the
// dispatcher queue, and delivers the host's input through the element tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Silverlight.Hosting
{
    public static class Plugin
    {
        internal static Application app;
        internal static Control focused;
        internal static UIElement captured;
        internal static UIElement pressed;
        internal static readonly List<ChildWindow> openWindows = new List<ChildWindow>();
        internal static readonly Queue<Action> queue = new Queue<Action>();

        public static TextWriter Out { get; set; } = Console.Out;
        public static TextWriter Error { get; set; } = Console.Error;
        public static ModifierKeys Modifiers { get; set; }
        public static UIElement RootVisual => app?.RootVisual;
        public static IReadOnlyList<ChildWindow> OpenWindows => openWindows.ToArray();

        public static void Reset()
        {
            app = null;
            focused = null;
            captured = null;
            pressed = null;
            openWindows.Clear();
            queue.Clear();
            Modifiers = ModifierKeys.None;
        }

        public static UIElement Start(Application application)
        {
            app = application;
            application.RaiseStartup();
            return application.RootVisual;
        }

        public static IEnumerable<DependencyObject> Children(DependencyObject d)
        {
            switch (d)
            {
                case Panel p: return p.Children;
                case ContentControl c: return c.Content is UIElement cu ? new DependencyObject[] { cu } : Array.Empty<DependencyObject>();
                case UserControl u: return u.Content != null ? new DependencyObject[] { u.Content } : Array.Empty<DependencyObject>();
                case Border b: return b.Child != null ? new DependencyObject[] { b.Child } : Array.Empty<DependencyObject>();
                case ItemsControl i: return i.Items.OfType<UIElement>();
                default: return Array.Empty<DependencyObject>();
            }
        }

        public static bool InLiveTree(UIElement e)
        {
            var top = e;
            while (top?.ParentElement != null) top = top.ParentElement;
            return top != null && (top == RootVisual || top is ChildWindow w && openWindows.Contains(w));
        }

        public static void MouseDown(UIElement target, Point p)
        {
            pressed = target;
            target.RaiseMouseLeftButtonDown(new MouseButtonEventArgs(p));
        }

        /// <summary>
        /// Moves reach only the capturing or pressed element and otherwise go nowhere, unlike
        /// Silverlight, which sends MouseMove to whatever element lies under the pointer.
        /// </summary>
        public static void MouseMove(Point p) => (captured ?? pressed)?.RaiseMouseMove(new MouseEventArgs(p));

        // The release ends the press and any capture.
        public static void MouseUp(Point p)
        {
            var target = captured ?? pressed;
            pressed = null;
            try { target?.RaiseMouseLeftButtonUp(new MouseButtonEventArgs(p)); }
            finally { captured = null; }
        }

        public static void KeyPress(Key key)
        {
            UIElement target = focused != null && InLiveTree(focused) ? focused : RootVisual;
            if (target == null) return;
            target.RaiseKeyDown(new KeyEventArgs(key));
            target.RaiseKeyUp(new KeyEventArgs(key));
        }

        // Disabled controls take no input.
        public static void Click(ButtonBase b)
        {
            if (!b.IsEnabled) return;
            b.Focus();
            // A RadioButton is always checked, and any other ToggleButton flips between checked
            // and unchecked, with null becoming checked; a three-state Silverlight ToggleButton
            // would pass through null.
            if (b is RadioButton r) r.IsChecked = true;
            else if (b is ToggleButton t) t.IsChecked = t.IsChecked != true;
            b.RaiseClick();
        }

        public static void SetText(TextBox t, string text)
        {
            if (!t.IsEnabled) return;
            t.Focus();
            if (!t.IsReadOnly) t.Text = text;
        }

        public static void Pick(Selector s, int index)
        {
            if (index < 0 || index >= s.Items.Count) throw new ArgumentOutOfRangeException(nameof(index));
            if (!s.IsEnabled) return;
            s.Focus();
            s.SelectedIndex = index;
            (s as ComboBox)?.RaiseDropDownClosed();
        }

        public static void Pick(DataGrid g, int index)
        {
            var item = (g.ItemsSource ?? Array.Empty<object>()).Cast<object>().ElementAt(index);
            if (!g.IsEnabled) return;
            g.Focus();
            g.SelectedItem = item;
        }

        // The path walks the items, then each item's children through the template's ItemsSource binding.
        public static void Pick(TreeView tv, int[] path)
        {
            var childPath = (tv.ItemTemplate as HierarchicalDataTemplate)?.ItemsSource?.Path?.Path;
            IEnumerable level = tv.Items;
            object item = null;
            for (int k = 0; k < path.Length; k++)
            {
                if (k > 0)
                {
                    level = childPath == null ? null : item.GetType().GetProperty(childPath)?.GetValue(item) as IEnumerable;
                    if (level == null) throw new ArgumentException("The item at level " + k + " has no children.", nameof(path));
                }
                item = level.Cast<object>().ElementAt(path[k]);
            }
            if (!tv.IsEnabled) return;
            tv.Focus();
            tv.Select(item);
        }

        /// <summary>
        /// BeginInvoke work runs only when the host calls this, in queue order and including work
        /// queued while draining, whereas Silverlight's UI thread runs it unprompted.
        /// </summary>
        public static void RunDispatcher()
        {
            while (queue.Count > 0) queue.Dequeue()();
        }

        public static bool RaiseUnhandledException(Exception ex)
        {
            var e = new ApplicationUnhandledExceptionEventArgs(ex);
            app?.RaiseUnhandledException(e);
            return e.Handled;
        }

        internal static string OneLine(string s) => s?.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\\n");
    }
}
