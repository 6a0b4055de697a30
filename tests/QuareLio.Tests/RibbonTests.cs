/*
 * Exercises the QuareLio ribbon plug-in against a fake AutoCAD. Each test gets a fresh document
 * collection with one temporary drawing open and no running commands. It then calls Initialize,
 * the ribbon commands or the button handler, and inspects the ribbon tabs and the strings sent to
 * the drawing. ComponentManager.Ribbon is static and shared, so each test that reads it sets it
 * first.
 */
using System.IO;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Windows;
using Xunit;

using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace QuareLio.Tests
{
    /// <summary>
    /// Drives QuareLio as AutoCAD does: one drawing open, then the plug-in started on load.
    /// </summary>
    public class RibbonTests : System.IDisposable
    {
        readonly string drawing = Path.GetTempFileName();
        readonly Document doc;

        public RibbonTests()
        {
            AcadApp.DocumentManager = new DocumentCollection();
            AcadApp.SetSystemVariable("CMDNAMES", "");
            // Opening the temporary file gives doc, whose CommandEnded events and SentStrings the
            // tests drive and read.
            doc = AcadApp.DocumentManager.Open(drawing, false);
        }

        public void Dispose() => File.Delete(drawing);

        [Fact]
        public void LoadingAddsOneTabOnce()
        {
            ComponentManager.Ribbon = new RibbonControl();
            new Initialization().Initialize();
            // A second Initialize must not add a second tab.
            new Initialization().Initialize();

            var tab = Assert.Single(ComponentManager.Ribbon.Tabs);
            Assert.Equal("PridaLor", tab.Title);
            Assert.Equal("QuareLioTab", tab.Id);
        }

        [Fact]
        public void LoadingWithNoDrawingOpenAddsTheTab()
        {
            // Replacing the collection leaves no drawing open.
            AcadApp.DocumentManager = new DocumentCollection();
            ComponentManager.Ribbon = new RibbonControl();
            new Initialization().Initialize();

            Assert.Equal("PridaLor", Assert.Single(ComponentManager.Ribbon.Tabs).Title);
        }

        [Fact]
        public void TabIsAttachedOnceWhenARibbonCommandEnds()
        {
            // With no ribbon at load time, the tab can only be attached later. The LINE and ZOOM
            // endings must not attach it, the first RIBBON ending does, and the second adds
            // nothing.
            ComponentManager.Ribbon = null;
            new Initialization().Initialize();
            Commands.PridaLorShowRibbon();
            doc.RaiseCommandEnded("LINE");
            ComponentManager.Ribbon = new RibbonControl();
            doc.RaiseCommandEnded("ZOOM");
            Assert.Empty(ComponentManager.Ribbon.Tabs);

            doc.RaiseCommandEnded("RIBBON");
            doc.RaiseCommandEnded("RIBBON");

            var tab = Assert.Single(ComponentManager.Ribbon.Tabs);
            Assert.Equal("PridaLor", tab.Title);
        }

        [Fact]
        public void ShowRibbonActivatesTheTabAndLispLoadAnswers5019()
        {
            ComponentManager.Ribbon = new RibbonControl();
            ComponentManager.Ribbon.Tabs.Add(new RibbonTab { Title = "Home" });
            new Initialization().Initialize();

            Commands.PridaLorShowRibbon();
            Assert.Equal("PridaLor", ComponentManager.Ribbon.ActiveTab.Title);

            // LoadRibbon answers exactly one value with type code 5019 and leaves the tabs at Home
            // plus PridaLor.
            var result = Commands.PridaLorLoadRibbon(null).AsArray();
            Assert.Equal(5019, Assert.Single(result).TypeCode);
            Assert.Equal(2, ComponentManager.Ribbon.Tabs.Count);
        }

        [Theory]
        [InlineData("", "BATCHSCR ")]
        [InlineData("LINE'ZOOM", "\u0003\u0003BATCHSCR ")]
        public void ButtonCancelsEachRunningCommandThenSendsItsOwn(string running, string sent)
        {
            AcadApp.SetSystemVariable("CMDNAMES", running);
            new AdskCommandHandler().Execute(new RibbonButton { CommandParameter = "BATCHSCR " });
            Assert.Equal(sent, Assert.Single(doc.SentStrings));
        }
    }
}
