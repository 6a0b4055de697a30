using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.Windows;

namespace QuareLio {
	public class Commands {
		/// <summary>
		/// Constructing RibbonTools finds, adds or defers the tab, whether or not a document is open.
		/// </summary>
		private static void LoadRibbon() {
			new RibbonTools();
		}

		[LispFunction("PridaLorLoadRibbon")]
		public static ResultBuffer PridaLorLoadRibbon(ResultBuffer buf) {
			LoadRibbon();

			// Returns nil to the Lisp caller.
			return new ResultBuffer(new TypedValue((int)LispDataType.Nil));
		}

		[CommandMethod("PridaLorLoadRibbon")]
		public static void PridaLorLoadRibbon() {
			LoadRibbon();
		}

		[CommandMethod("PridaLorShowRibbon")]
		public static void PridaLorShowRibbon() {
			RibbonTools tools = new RibbonTools();
			// Null when the ribbon does not yet exist and nothing is deferred; a deferred tab has
			// no RibbonControl until it is attached.
			var t = tools.HasTab();
			if (t?.RibbonControl != null) {
				t.RibbonControl.ActiveTab = t;
			}
		}
	}
}
