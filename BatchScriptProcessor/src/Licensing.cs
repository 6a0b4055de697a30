/*
 * Fills in the product details of a CADfx licence record and then asks CADfx whether the product
 * is licensed, either silently or after showing licence information.
 */
using System;
using CADfx;
using System.Windows.Interop;
using System.Reflection;
using System.IO;

namespace BatchScriptProcessor
{
    public static class Licensing
    {
        public static void Initialize(string location, string version)
        {
            var asm = Assembly.GetExecutingAssembly();
            // The template call comes before the ReplaceEntry calls so that they overwrite its
            // entries.
            CADfx.Licensing.InitializeWithCADfxTemplate();
            CADfx.Licensing.ReplaceEntry("ProductCode", "BSP4");
            CADfx.Licensing.ReplaceEntry("ProductName", "BSP");
            // BaseDirectory is the folder of the running assembly, and Version is that assembly's
            // own version.
            CADfx.Licensing.ReplaceEntry("BaseDirectory", Path.GetDirectoryName(asm.Location));
            CADfx.Licensing.ReplaceEntry("Version", asm.GetName().Version.ToString());
            CADfx.Licensing.ReplaceEntry("Url", "https://www.vendor.example/batchscr.html");
            var computername = Environment.MachineName;
            CADfx.Licensing.ReplaceEntry("ComputerName", computername);
            var key = "Copyright";
            // The year comes from the local clock on each call.
            CADfx.Licensing.ReplaceEntry(key, $"Copyright {DateTime.Now.Year}, Northwind Tools Ltd.");
        }
        public static bool IsLicensed(IntPtr mainhwnd, bool showdialog)
        {
            return CADfx.Licensing.IsLicensed(mainhwnd, false);
        }

        public static bool ShowLicense(IntPtr mainhwnd)
        {
            CADfx.Licensing.ShowLicenseInformation(mainhwnd);
            // Status is checked again after the information window so that the result reflects its
            // current state.
            return CADfx.Licensing.IsLicensed(mainhwnd, false);
        }
    }
}
