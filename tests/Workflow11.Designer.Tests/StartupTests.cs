/*
 * Checks the first screen of a fresh session: the five palette items, the design canvas, and a new
 * flow named 新建流程 that has a GUID id and whose name is shown in the element-name label.
 */
using System;
using Silverlight.Host;
using Xunit;

// The stand-in keeps the plug-in's input state (focus, capture, open windows) in static fields.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Workflow11.Designer.Tests
{
    public class StartupTests
    {
        [Fact]
        public void StartShowsPaletteCanvasAndNewFlow()
        {
            Session session = new Session();
            string tree = session.Run("tree");

            foreach (string item in new[] { "SWF11Start swf11Start", "SWF11Activity swf11Activity", "SWF11Condition swf11Condition", "SWF11Line swf11Line", "SWF11Finish swf11Finish", "Canvas cnsDesignerContainer" })
                Assert.Contains(item, tree);
            Assert.Contains("TextBox txtWF11Name \"新建流程\"", tree);
            Assert.True(Guid.TryParse(session.Run("print txtWF11UniqueID").Trim(), out _));
            // The label reads type:name, and the flow itself uses the Workflow11 prefix.
            Assert.Contains("Workflow11:新建流程", session.Run("print txtbWF11ElementName"));
        }
    }
}
