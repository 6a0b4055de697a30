using System;
using System.IO;
using System.Linq;
using System.Reflection;

using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;

using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace QuareLioExample
{
    /// <summary>
    /// Plays AutoCAD: opens a drawing, loads the QuareLio plug-in, brings up the ribbon and runs
    /// PridaLorShowRibbon, then prints the ribbon's tabs.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            var drawing = Path.Combine(Path.GetTempPath(), "Drawing1.dwg");
            File.WriteAllBytes(drawing, new byte[0]);
            var doc = AcadApp.DocumentManager.Open(drawing, false);

            // NETLOAD: AutoCAD starts each IExtensionApplication that the assembly holds.
            var plugin = Assembly.Load("QuareLio");
            foreach (var type in plugin.GetTypes().Where(t => typeof(IExtensionApplication).IsAssignableFrom(t)))
                ((IExtensionApplication)Activator.CreateInstance(type)).Initialize();

            // RIBBON: the ribbon comes up, then the command ends.
            ComponentManager.Ribbon = new RibbonControl();
            ComponentManager.Ribbon.Tabs.Add(new RibbonTab { Title = "Home", Id = "ID_TabHome" });
            doc.RaiseCommandEnded("RIBBON");

            // A command typed on the command line runs the method that carries its name.
            var command = plugin.GetTypes().SelectMany(t => t.GetMethods())
                .First(m => m.GetCustomAttributes<CommandMethodAttribute>().Any(a => a.GlobalName == "PridaLorShowRibbon"));
            command.Invoke(null, null);
            doc.RaiseCommandEnded("PRIDALORSHOWRIBBON");

            foreach (var tab in ComponentManager.Ribbon.Tabs)
                Console.WriteLine($"{tab.Title} ({tab.Id}){(tab == ComponentManager.Ribbon.ActiveTab ? " active" : "")}");
        }
    }
}
