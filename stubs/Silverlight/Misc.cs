// Stands in for the small Silverlight namespaces: System.Windows.Browser (no browser: script goes to
// the error stream), System.Windows.Threading (a dispatcher queue the host drains),
// System.Windows.Markup (ContentPropertyAttribute), System.Windows.Data (Binding), and placeholders
// for System.Windows.Ink and System.Windows.Documents, which the app imports but does not use.
using System;
using Silverlight.Hosting;

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();
    }

    public sealed class HtmlWindow
    {
        internal HtmlWindow() { }
        public object Eval(string code) { Plugin.Error.WriteLine(Plugin.OneLine(code)); return null; }
    }
}

namespace System.Windows.Threading
{
    public sealed class Dispatcher
    {
        internal static readonly Dispatcher Main = new Dispatcher();
        Dispatcher() { }
        public DispatcherOperation BeginInvoke(Action a) { Plugin.queue.Enqueue(a); return new DispatcherOperation(); }
    }

    public sealed class DispatcherOperation { internal DispatcherOperation() { } }
}

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) => Name = name;
        public string Name { get; }
    }
}

namespace System.Windows.Data
{
    public class Binding
    {
        public Binding() { }
        public Binding(string path) => Path = new PropertyPath(path);
        public PropertyPath Path { get; set; }
    }
}

namespace System.Windows.Ink
{
    internal sealed class InkPlaceholder { }
}

namespace System.Windows.Documents
{
    internal sealed class DocumentsPlaceholder { }
}
