// Stand-in for the CADfx licence library. It keeps the product's entries and always refuses: no
// product is ever licensed here, so a plug-in that asks stays in its trial mode.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CADfx
{
    public static class Licensing
    {
        static readonly Dictionary<string, string> entries = new Dictionary<string, string>();

        public static void InitializeWithCADfxTemplate() => entries.Clear();

        public static void ReplaceEntry(string key, string value) => entries[key] = value;

        public static bool IsLicensed(IntPtr hwnd, bool showdialog) => false;

        public static void ShowLicenseInformation(IntPtr hwnd) =>
            MessageBox.Show(string.Join("\r\n", entries.Select(e => $"{e.Key}: {e.Value}")) + "\r\n\r\nNot licensed: running in trial mode.", "License");
    }
}
