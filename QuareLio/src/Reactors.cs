/*
 * Watches AutoCAD events to keep the PridaLor ribbon content present. It hooks document creation,
 * the CommandEnded event of each document and system variable changes. When a command whose global
 * name contains RIBBON ends, it retries attaching a tab that was deferred because no ribbon
 * existed, and it clears the deferral once attached. When WSCURRENT changes, it re-adds every
 * button recorded through API.AddButton.
 */
using System;
using System.Linq;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;

namespace QuareLio {
	public class Reactors {
		public RibbonTools DeferredRibbon { get; set; }

		public Reactors() {
			Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentCreated += DocumentManager_DocumentCreated;
			// Documents already open at construction are hooked here, and later ones are hooked in
			// DocumentManager_DocumentCreated.
			foreach (Document doc in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager) {
				doc.CommandEnded += doc_CommandEnded;
			}
			Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged += Application_SystemVariableChanged;
		}

		void DocumentManager_DocumentCreated(object sender, DocumentCollectionEventArgs e) {
			var doc = e.Document;
			if (doc != null) {
				doc.CommandEnded += doc_CommandEnded;
			}
		}

		private void doc_CommandEnded(object sender, Autodesk.AutoCAD.ApplicationServices.CommandEventArgs e) {
			if (e.GlobalCommandName.Contains("RIBBON")) {
				if (DeferredRibbon != null) {
					if (DeferredRibbon.AddDeferred()) {
						DeferredRibbon = null;
					}
				}
			}
		}

		private void Application_SystemVariableChanged(object sender, SystemVariableChangedEventArgs e) {
			if (e.Name == "WSCURRENT") {
				// Workspace has been changed, reload the PridaLor buttons
				API api = new API();
				foreach (Tuple<string,string,byte[]> btn in API.buttons) {
					api.AddButtonInternal(btn.Item1, btn.Item2, btn.Item3);
				}
			}
		}
	}
}
