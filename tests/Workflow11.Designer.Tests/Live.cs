using Silverlight.Hosting;
using Workflow11.Designer.Designer;

namespace Workflow11.Designer.Tests
{
    /// <summary>The running designer of the current session, for inspecting what the input did.</summary>
    internal static class Live
    {
        public static Container Designer()
        {
            return (Container)((MainPage)Plugin.RootVisual).Content;
        }
    }
}
