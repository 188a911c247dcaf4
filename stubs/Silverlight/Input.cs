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

    [Flags]
    public enum ModifierKeys { None = 0, Alt = 1, Control = 2, Shift = 4, Windows = 8 }

    public enum Key
    {
        None = 0, Back = 1, Tab = 2, Enter = 3, Shift = 4, Ctrl = 5, Alt = 6, CapsLock = 7, Escape = 8, Space = 9,
        PageUp = 10, PageDown = 11, End = 12, Home = 13, Left = 14, Up = 15, Right = 16, Down = 17, Insert = 18, Delete = 19,
        D0 = 20, D1 = 21, D2 = 22, D3 = 23, D4 = 24, D5 = 25, D6 = 26, D7 = 27, D8 = 28, D9 = 29,
        A = 30, B = 31, C = 32, D = 33, E = 34, F = 35, G = 36, H = 37, I = 38, J = 39, K = 40, L = 41, M = 42,
        N = 43, O = 44, P = 45, Q = 46, R = 47, S = 48, T = 49, U = 50, V = 51, W = 52, X = 53, Y = 54, Z = 55,
        F1 = 56, F2 = 57, F3 = 58, F4 = 59, F5 = 60, F6 = 61, F7 = 62, F8 = 63, F9 = 64, F10 = 65, F11 = 66, F12 = 67,
        NumPad0 = 68, NumPad1 = 69, NumPad2 = 70, NumPad3 = 71, NumPad4 = 72, NumPad5 = 73, NumPad6 = 74, NumPad7 = 75, NumPad8 = 76, NumPad9 = 77,
        Multiply = 78, Add = 79, Subtract = 80, Decimal = 81, Divide = 82, Unknown = 255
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
