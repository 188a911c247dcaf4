// Stands in for Silverlight's System.Windows.Input: keys, modifiers, mouse and key event args and
// cursors. Input itself comes from the host through Silverlight.Hosting.Plugin.
using System;
using Silverlight.Hosting;

namespace System.Windows.Input
{
    public static class Keyboard
    {
        public static ModifierKeys Modifiers => Plugin.Modifiers;
    }

    /// <summary>
    /// Only Control is defined here, while Silverlight's ModifierKeys also has Alt, Shift, Windows
    /// and Apple.
    /// </summary>
    [Flags]
    public enum ModifierKeys { None = 0, Control = 2 }

    public enum Key
    {
        None = 0, Enter = 3, Left = 14, Up = 15, Right = 16, Down = 17, Insert = 18, Delete = 19,
        A = 30, B = 31, C = 32, V = 51
    }

    public sealed class KeyEventArgs : RoutedEventArgs
    {
        internal KeyEventArgs(Key key) => Key = key;
        public Key Key { get; }
        public bool Handled { get; set; }
        internal override bool Stopped => Handled;
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public class MouseEventArgs : RoutedEventArgs
    {
        readonly Point position;
        internal MouseEventArgs(Point position) => this.position = position;
        // No layout: every element shares the input's coordinate space.
        public Point GetPosition(UIElement relativeTo) => position;
        public bool Handled { get; set; }
        internal override bool Stopped => Handled;
    }

    public sealed class MouseButtonEventArgs : MouseEventArgs
    {
        internal MouseButtonEventArgs(Point position) : base(position) { }
    }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public sealed class Cursor
    {
        readonly string name;
        internal Cursor(string name) => this.name = name;
        public override string ToString() => name;
    }

    public static class Cursors
    {
        public static Cursor Arrow { get; } = new Cursor("Arrow");
        public static Cursor Hand { get; } = new Cursor("Hand");
        public static Cursor SizeNS { get; } = new Cursor("SizeNS");
        public static Cursor SizeWE { get; } = new Cursor("SizeWE");
    }
}
