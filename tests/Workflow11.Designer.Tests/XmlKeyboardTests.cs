/*
 * Tests the XML export and import panel together with the keyboard commands. Helpers build flow
 * XML, and Import and Export drive the panel through a Session script. Links lists each line as
 * begin->end titles, so the tests can check which shapes a line was attached to after import or
 * paste. Other tests cover escaped titles, failing or empty imports, Select All with Delete, and
 * copy-paste of shapes and lines.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Silverlight.Host;
using Workflow11.Designer.Designer;
using Workflow11.Designer.Elements;
using Xunit;

namespace Workflow11.Designer.Tests
{
    public class XmlKeyboardTests
    {
        /// <summary>
        /// Builds one element tag; the title is placeholder {3} even though it is the last
        /// argument, and ZIndex is always 0.
        /// </summary>
        private static string Shape(string type, int left, int top, string title)
        {
            return string.Format("<WF11Element Title=\"{3}\" WF11ElementType=\"{0}\" Left=\"{1}\" Top=\"{2}\" ZIndex=\"0\"/>", type, left, top, title);
        }

        /// <summary>
        /// Builds a line of four points, with Left "x0,x,x,x3" and Top "y0,y0,y3,y3", where x is
        /// the truncated midpoint; Line(70,220,150,220) gives Left "70,110,110,150" and Top
        /// "220,220,220,220".
        /// </summary>
        private static string Line(int x0, int y0, int x3, int y3)
        {
            int x = (x0 + x3) / 2;
            return string.Format("<WF11Element Title=\"连线\" WF11ElementType=\"WF11Line\" Left=\"{0},{1},{1},{2}\" Top=\"{3},{3},{4},{4}\" ZIndex=\"0\"/>", x0, x, x3, y0, y3);
        }

        private static string Flow(params string[] elements)
        {
            // The fixed id flow-1 and name 报销 are what the import test reads back.
            return "<WorkFlow11 UniqueID=\"flow-1\" Name=\"报销\"><WF11Elements>" + string.Concat(elements) + "</WF11Elements></WorkFlow11>";
        }

        /// <summary>Start → Activity → Condition → two Activities, the first → Finish.</summary>
        private static readonly string Sample = Flow(
            Shape("WF11Start", 40, 200, "开始"), Shape("WF11Activity", 140, 195, "填单"), Shape("WF11Condition", 300, 192, "金额"),
            Shape("WF11Activity", 320, 320, "经理审批"), Shape("WF11Activity", 500, 195, "总监审批"), Shape("WF11Finish", 340, 420, "结束"),
            Line(70, 220, 150, 220), Line(230, 220, 310, 220), Line(372, 240, 370, 330), Line(430, 220, 510, 220), Line(370, 360, 365, 430));

        private static string Import(Session session, string xml)
        {
            // Returns the script's output, which holds any error report; a successful import
            // returns "".
            return session.Run("click btnImportXml\ntype txtXml " + xml + "\nclick btnImport");
        }

        private static string Export(Session session)
        {
            session.Run("click btnExportXml");
            // The export writes into txtXml; trailing newlines are trimmed off.
            return session.Run("print txtXml").TrimEnd('\n');
        }


        private static List<string> Links()
        {
            // A line end not attached to a shape shows as "-".
            return Live.Designer().WF11Elements.OfType<WF11Line>().Select(l => Name(l.BeginWF11Element) + "->" + Name(l.EndWF11Element)).ToList();
        }

        private static string Name(System.Windows.UIElement element)
        {
            return element == null ? "-" : ((IWF11Element)element).Title;
        }

        private static string WithoutElementIds(string xml)
        {
            // Element ids are stripped so that exports from two sessions compare only on content;
            // the flow's own UniqueID is kept.
            XElement root = XElement.Parse(xml);
            foreach (XElement element in root.Descendants("WF11Element")) element.Attribute("UniqueID").Remove();
            return root.ToString();
        }

        [Fact]
        public void ExportShowsFlowElementsAndLinesThenCloses()
        {
            Session session = new Session();
            // After Start is dropped, dragging ellipseBegin#1 from 345,13 to 600,300 adds a line.
            session.Run("down wf11Shape#1 10,10\nmove 400,300\nup 400,300\ndown ellipseBegin#1 345,13\nmove 600,300\nup 600,300");
            string xml = Export(session);

            XElement root = XElement.Parse(xml);
            Assert.Equal("WorkFlow11", root.Name.LocalName);
            Assert.Equal(session.Run("print txtWF11UniqueID").Trim(), (string)root.Attribute("UniqueID"));
            Assert.Equal("新建流程", (string)root.Attribute("Name"));
            XElement[] elements = root.Descendants("WF11Element").ToArray();
            Assert.Equal(new[] { "WF11Start", "WF11Line" }, elements.Select(e => (string)e.Attribute("WF11ElementType")));
            Assert.Equal("151", (string)elements[0].Attribute("Left"));
            Assert.NotNull(elements[0].Attribute("ZIndex"));
            // A line exports its four points as comma lists in both Left and Top.
            Assert.Equal(4, ((string)elements[1].Attribute("Left")).Split(',').Length);
            Assert.Equal(4, ((string)elements[1].Attribute("Top")).Split(',').Length);
            // txtWF11ExportXml holds the same XML on one line, without newlines.
            Assert.Equal(xml.Replace("\n", ""), session.Run("print txtWF11ExportXml").TrimEnd('\n'));

            // The panel stays open after export until its close button collapses it.
            Assert.DoesNotContain("Canvas XmlContainer [Collapsed]", session.Run("tree"));
            session.Run("click btnCloseXmlContainer");
            Assert.Contains("Canvas XmlContainer [Collapsed]", session.Run("tree"));
        }

        [Fact]
        public void ImportRebuildsTheFlowAndExportsItAgain()
        {
            Session first = new Session();
            // The Start dropped here is replaced by the import: 6 shapes plus 5 lines give 11
            // elements.
            first.Run("down wf11Shape#1 10,10\nmove 400,300\nup 400,300");
            Import(first, Sample);
            string exported = Export(first);
            Assert.Equal(11, Live.Designer().WF11Elements.Count);
            List<string> links = Links();
            // Lines attach to the shapes their ends fall on, for example 70,220 inside Start at
            // 40,200 and 150,220 inside 填单 at 140,195; the order follows the lines in the XML.
            Assert.Equal(new[] { "开始->填单", "填单->金额", "金额->经理审批", "金额->总监审批", "经理审批->结束" }, links);
            // The one-line copy is used for the second import, because each "\n" in a script
            // starts a new command.
            string oneLine = first.Run("print txtWF11ExportXml").TrimEnd('\n');

            Session second = new Session();
            Import(second, oneLine);
            // Re-importing the export rebuilds the same flow, with the same links, id and name.
            Assert.Equal(WithoutElementIds(exported), WithoutElementIds(Export(second)));
            Assert.Equal(links, Links());
            Assert.Equal("flow-1", second.Run("print txtWF11UniqueID").Trim());
            Assert.Equal("报销", second.Run("print txtWF11Name").Trim());
        }

        [Fact]
        public void EscapedTitleExportsToXmlThatImports()
        {
            Session session = new Session();
            // wf11Shape#3 drops a Condition; the typed title holds XML special characters, and
            // Enter commits it.
            session.Run("down wf11Shape#3 190,10\nmove 400,300\nup 400,300\ntype txtName#3 金额<5000&\"A\"\nkey Enter");
            string xml = Export(session);
            Assert.Equal("金额<5000&\"A\"", (string)XElement.Parse(xml).Element("WF11Elements").Element("WF11Element").Attribute("Title"));

            string report = Import(session, session.Run("print txtWF11ExportXml").TrimEnd('\n'));
            // Both the exported Title attribute and the re-imported title keep the characters
            // exactly.
            Assert.Equal("", report);
            Assert.Equal("金额<5000&\"A\"", Live.Designer().WF11Elements.OfType<WF11Condition>().Single().Title);
        }

        [Fact]
        public void TypedFlowNameIsExportedAndShown()
        {
            Session session = new Session();
            // The click on empty canvas takes focus off the name box, and the label then shows the
            // flow with its typed name.
            session.Run("type txtWF11Name 请假<3天&\"急\"\ndown cnsDesignerContainer 900,900\nup 900,900");
            Assert.Equal("请假<3天&\"急\"", (string)XElement.Parse(Export(session)).Attribute("Name"));
            Assert.Equal("Workflow11:请假<3天&\"急\"", session.Run("print txtbWF11ElementName").Trim());
        }

        [Fact]
        public void ImportOfNoFlowIsReportedAndDesignerGoesOn()
        {
            Session session = new Session();
            // A flow with no WF11Elements child raises an unhandled error that appears in the
            // report, but the designer keeps running.
            string report = Import(session, "<WorkFlow11 UniqueID=\"x\"/>");
            Assert.Contains("Unhandled Error in Silverlight Application", report);
            Assert.Contains("cnsDesignerContainer", session.Run("tree"));
            session.Run("down wf11Shape#1 10,10\nmove 400,300\nup 400,300");
            Assert.Single(Live.Designer().WF11Elements);
            // Importing empty text leaves the flow.
            Import(session, "");
            Assert.Single(Live.Designer().WF11Elements);
            // An element of a type the designer has no shape for is skipped.
            Import(session, Flow(Shape("7", 100, 100, "?"), Shape("WF11Finish", 300, 95, "结束")));
            Assert.IsType<WF11Finish>(Assert.Single(Live.Designer().WF11Elements));
        }

        [Fact]
        public void SelectAllThenDeleteEmptiesTheCanvas()
        {
            Session session = new Session();
            Import(session, Sample);
            // Delete typed in the flow's name box stays with the box.
            session.Run("key A ctrl\ntype txtWF11Name 报销\nkey Delete");
            Assert.Equal(11, Live.Designer().WF11Elements.Count);
            // Clicking empty canvas first moves focus off the name box, so Ctrl+A and Delete then
            // act on the canvas.
            session.Run("down cnsDesignerContainer 900,900\nup 900,900\nkey A ctrl\nkey Delete");
            Assert.Empty(Live.Designer().WF11Elements);
            Assert.Single(((System.Windows.Controls.Canvas)session.Find("cnsDesignerContainer")).Children);
        }

        [Fact]
        public void CopyPasteGivesSecondLinkedPair()
        {
            Session session = new Session();
            Import(session, Flow(Shape("WF11Start", 100, 100, "开始"), Shape("WF11Finish", 300, 95, "结束"), Line(130, 120, 320, 120)));
            // Selecting all, copying and pasting appends clones at positions 3 to 5. The pasted
            // line is tied to the pasted shapes, the paste becomes the selection, and the clones
            // sit 10 further right.
            session.Run("key A ctrl\nkey C ctrl\nkey V ctrl");

            List<System.Windows.UIElement> elements = Live.Designer().WF11Elements;
            Assert.Equal(6, elements.Count);
            WF11Line pasted = (WF11Line)elements[5];
            Assert.Same(elements[3], pasted.BeginWF11Element);
            Assert.Same(elements[4], pasted.EndWF11Element);
            Assert.Equal(new[] { elements[3], elements[4], pasted }, Live.Designer().SelectedWF11Elements);
            Assert.Equal(((IWF11Element)elements[0]).Location.X + 10, ((IWF11Element)elements[3]).Location.X);
        }

        [Fact]
        public void PanelEditsThePastedElement()
        {
            Session session = new Session();
            // wf11Shape#2 drops an activity; after copy and paste, the panel renames the pasted
            // clone, not the original 新建活动1.
            session.Run("down wf11Shape#2 10,10\nmove 400,300\nup 400,300\nkey C ctrl\nkey V ctrl\ntype txtName#2 副本\nkey Enter");
            Assert.Equal(new[] { "新建活动1", "副本" }, Live.Designer().WF11Elements.Select(x => ((IWF11Element)x).Title));
        }

        [Fact]
        public void PastedLineLinksOnlyAmongTheClones()
        {
            Session session = new Session();
            Import(session, Flow(Shape("WF11Start", 100, 100, "开始"), Shape("WF11Finish", 300, 95, "结束"), Line(130, 120, 320, 120)));
            // Clicking the line's center selects only the line, so its copy has no copied shapes
            // to attach to, and the original Start still has just its one line.
            session.Run("down lineCenter#2 225,110\nup 225,110\nkey C ctrl\nkey V ctrl");

            WF11Line pasted = (WF11Line)Live.Designer().WF11Elements[3];
            Assert.Null(pasted.BeginWF11Element);
            Assert.Null(pasted.EndWF11Element);
            Assert.Single(((IWF11Element)Live.Designer().WF11Elements[0]).BeginWF11Lines);
        }
    }
}
