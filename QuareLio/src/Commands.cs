using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.Windows;

namespace QuareLio {
	public class Commands {
		/// <summary>
		/// Constructing RibbonTools finds, adds or defers the tab; the document and editor are not
		/// used further, and there may be no document at all.
		/// </summary>
		private static void LoadRibbon() {
			var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			var Editor = doc?.Editor;

			RibbonTools app = new RibbonTools();
		}

		[LispFunction("PridaLorLoadRibbon")]
		public static ResultBuffer PridaLorLoadRibbon(ResultBuffer buf) {
			LoadRibbon();

			// Returns a ResultBuffer holding only type code 5019 to the Lisp caller.
			return new ResultBuffer(new TypedValue(5019));
		}

		[CommandMethod("PridaLorLoadRibbon")]
		public static void PridaLorLoadRibbon() {
			LoadRibbon();
		}

		[CommandMethod("PridaLorShowRibbon")]
		public static void PridaLorShowRibbon() {
			RibbonTools app = new RibbonTools();
			// Null when the ribbon does not yet exist and nothing is deferred; a deferred tab has
			// no RibbonControl until it is attached.
			var t = app.HasTab();
			if (t?.RibbonControl != null) {
				t.RibbonControl.ActiveTab = t;
			}
		}
	}
}
