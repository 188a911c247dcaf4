// Stand-in for the browser plug-in's part: starts App as the plug-in does, delivers input lines
// through the Silverlight stand-in, routes the app's exceptions to Application.UnhandledException
// and runs the dispatcher queue after each line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Silverlight.Hosting;

namespace Silverlight.Host
{
    public sealed class Session
    {
        private readonly StringWriter output = new StringWriter();

        /// <summary>Makes the program's folder the current directory (Resources/*.xml are read from it) and starts App.</summary>
        public Session()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Plugin.Reset();
            Plugin.Out = output;
            Plugin.Error = output;
            Deliver(() => Plugin.Start(new Workflow11.Designer.App()));
        }

        /// <summary>Runs the input lines and returns what was printed meanwhile.</summary>
        public string Run(string lines)
        {
            foreach (string line in lines.Split('\n'))
                if (line.Trim().Length > 0) Execute(line.TrimEnd('\r'));
            string text = output.ToString();
            output.GetStringBuilder().Clear();
            return text;
        }

        /// <summary>The element NAME or NAME#k (k-th, 1-based) in the order `tree` prints, or null.</summary>
        public FrameworkElement Find(string name)
        {
            int k = 1, hash = name.LastIndexOf('#');
            if (hash > 0) { k = int.Parse(name.Substring(hash + 1)); name = name.Substring(0, hash); }
            return Live().OfType<FrameworkElement>().Where(e => e.Name == name).Skip(k - 1).FirstOrDefault();
        }

        private void Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            bool ctrl = words.Length > 1 && words[words.Length - 1] == "ctrl";
            try
            {
                switch (words[0])
                {
                    case "tree":
                        Print(Plugin.RootVisual, 0);
                        foreach (ChildWindow window in Plugin.OpenWindows.ToList()) Print(window, 0);
                        return;
                    case "down":
                        UIElement target = Get<UIElement>(words[1]);
                        Point p = ParsePoint(words[2]);
                        WithCtrl(ctrl, () => Plugin.MouseDown(target, p));
                        return;
                    case "move":
                        WithCtrl(ctrl, () => Plugin.MouseMove(ParsePoint(words[1])));
                        return;
                    case "up":
                        WithCtrl(ctrl, () => Plugin.MouseUp(ParsePoint(words[1])));
                        return;
                    case "key":
                        Key key = (Key)Enum.Parse(typeof(Key), words[1], true);
                        WithCtrl(ctrl, () => Plugin.KeyPress(key));
                        return;
                    case "click":
                        ButtonBase button = Get<ButtonBase>(words[1]);
                        WithCtrl(ctrl, () => Plugin.Click(button));
                        return;
                    case "type":
                        TextBox box = Get<TextBox>(words[1]);
                        string[] parts = line.TrimStart().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                        string text = parts.Length > 2 ? parts[2] : string.Empty;
                        Deliver(() => Plugin.SetText(box, text));
                        return;
                    case "pick":
                        Pick(Get<Control>(words[1]), words[2]);
                        return;
                    case "print":
                        output.WriteLine(Show(Get<FrameworkElement>(words[1]), true));
                        return;
                }
                output.WriteLine("host: unknown input: " + line);
            }
            catch (HostInputException ex)
            {
                output.WriteLine("host: " + ex.Message);
            }
        }

        private sealed class HostInputException : Exception
        {
            public HostInputException(string message) : base(message) { }
        }

        private T Get<T>(string name) where T : class
        {
            T element = Find(name) as T;
            if (element == null) throw new HostInputException("no " + typeof(T).Name + " named " + name);
            return element;
        }

        private static Point ParsePoint(string text)
        {
            string[] xy = text.Split(',');
            double x, y;
            if (xy.Length != 2 || !double.TryParse(xy[0], out x) || !double.TryParse(xy[1], out y))
                throw new HostInputException("not a point: " + text);
            return new Point(x, y);
        }

        private void Pick(Control control, string index)
        {
            if (control is TreeView)
                Deliver(() => Plugin.Pick((TreeView)control, index.Split('/').Select(int.Parse).ToArray()));
            else if (control is DataGrid)
                Deliver(() => Plugin.Pick((DataGrid)control, int.Parse(index)));
            else if (control is Selector)
                Deliver(() => Plugin.Pick((Selector)control, int.Parse(index)));
            else
                throw new HostInputException(control.Name + " has no items");
        }

        private void WithCtrl(bool ctrl, Action action)
        {
            Plugin.Modifiers = ctrl ? ModifierKeys.Control : ModifierKeys.None;
            try { Deliver(action); }
            finally { Plugin.Modifiers = ModifierKeys.None; }
        }

        /// <summary>
        /// Runs one input as the plug-in does: an exception from the app goes to
        /// Application.UnhandledException, then the dispatcher queue runs.
        /// </summary>
        private void Deliver(Action action)
        {
            Guard(action);
            Guard(Plugin.RunDispatcher);
        }

        private void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                if (!Plugin.RaiseUnhandledException(ex)) output.WriteLine("unhandled: " + ex);
            }
        }

        private IEnumerable<DependencyObject> Live()
        {
            IEnumerable<DependencyObject> roots = new DependencyObject[] { Plugin.RootVisual };
            return roots.Concat(Plugin.OpenWindows).Where(r => r != null).SelectMany(Descendants);
        }

        private static IEnumerable<DependencyObject> Descendants(DependencyObject d)
        {
            yield return d;
            foreach (DependencyObject child in Plugin.Children(d))
                foreach (DependencyObject x in Descendants(child)) yield return x;
        }

        private void Print(DependencyObject d, int depth)
        {
            if (d == null) return;
            string indent = new string(' ', depth * 2);
            output.WriteLine(indent + Show(d, false));
            string previous = null;
            int repeats = 0;
            foreach (DependencyObject child in Plugin.Children(d))
            {
                // Runs of identical leaves (the designer's grid lines) print once with a count.
                string leaf = Plugin.Children(child).Any() ? null : Show(child, false);
                if (leaf != null && leaf == previous) { repeats++; continue; }
                Flush(indent, ref repeats);
                previous = leaf;
                Print(child, depth + 1);
            }
            Flush(indent, ref repeats);
            PrintItems(d, Items(d), indent + "  ");
        }

        private void Flush(string indent, ref int repeats)
        {
            if (repeats > 0) output.WriteLine(indent + "  (the line above " + repeats + " more times)");
            repeats = 0;
        }

        private void PrintItems(DependencyObject owner, IEnumerable items, string indent)
        {
            if (items == null) return;
            foreach (object item in items)
            {
                if (item is DependencyObject) continue;
                output.WriteLine(indent + "- " + Display(owner, item));
                if (owner is TreeView) PrintItems(owner, SubItems((TreeView)owner, item), indent + "  ");
            }
        }

        private static IEnumerable Items(DependencyObject d)
        {
            if (d is DataGrid) return ((DataGrid)d).ItemsSource;
            ItemsControl items = d as ItemsControl;
            if (items == null) return null;
            return items.ItemsSource ?? Enumerable.Range(0, items.Items.Count).Select(i => items.Items[i]).ToList();
        }

        private static IEnumerable SubItems(TreeView tree, object item)
        {
            HierarchicalDataTemplate template = tree.ItemTemplate as HierarchicalDataTemplate;
            if (template == null || template.ItemsSource == null) return null;
            PropertyInfo property = item.GetType().GetProperty(template.ItemsSource.Path.Path);
            return property == null ? null : property.GetValue(item, null) as IEnumerable;
        }

        /// <summary>The text of an element: Text, Content or Title; IsChecked and the selected item with full=true.</summary>
        private static string Show(DependencyObject d, bool full)
        {
            FrameworkElement fe = d as FrameworkElement;
            string text = null;
            if (d is TextBox) text = ((TextBox)d).Text;
            else if (d is TextBlock) text = ((TextBlock)d).Text;
            else if (d is ChildWindow) text = Convert.ToString(((ChildWindow)d).Title);
            else if (d is ContentControl && !(((ContentControl)d).Content is DependencyObject)) text = Convert.ToString(((ContentControl)d).Content);
            if (full)
            {
                if (d is ToggleButton) return Convert.ToString(((ToggleButton)d).IsChecked);
                if (d is Selector) return Display(d, ((Selector)d).SelectedItem);
                if (d is DataGrid) return Display(d, ((DataGrid)d).SelectedItem);
                if (d is TreeView) return Display(d, ((TreeView)d).SelectedItem);
                return text ?? string.Empty;
            }
            StringBuilder line = new StringBuilder(d.GetType().Name);
            if (fe != null && !string.IsNullOrEmpty(fe.Name)) line.Append(' ').Append(fe.Name);
            if (!string.IsNullOrEmpty(text)) line.Append(" \"").Append(text.Replace("\r", "").Replace("\n", "\\n")).Append('"');
            if (d is ToggleButton && ((ToggleButton)d).IsChecked == true) line.Append(" [checked]");
            if (d is UIElement && ((UIElement)d).Visibility == Visibility.Collapsed) line.Append(" [Collapsed]");
            return line.ToString();
        }

        /// <summary>An item as a list shows it: its DisplayMemberPath value, else its own text, else its fields.</summary>
        private static string Display(DependencyObject owner, object item)
        {
            if (item == null) return string.Empty;
            string path = owner is ItemsControl ? ((ItemsControl)owner).DisplayMemberPath : null;
            if (!string.IsNullOrEmpty(path))
                return Convert.ToString(item.GetType().GetProperty(path).GetValue(item, null));
            if (item is string || item.GetType().GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object))
                return item.ToString();
            return string.Join(", ", item.GetType().GetProperties()
                .Where(p => p.PropertyType.IsPrimitive || p.PropertyType == typeof(string))
                .Select(p => p.Name + "=" + p.GetValue(item, null)));
        }
    }
}
