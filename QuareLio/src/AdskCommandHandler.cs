using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.Windows;
using Autodesk.AutoCAD.ApplicationServices;

namespace QuareLio {
	/// <summary>
	/// Ribbon command handler shared by every button; the button passes itself as the parameter and
	/// carries its command string.
	/// </summary>
	public class AdskCommandHandler : System.Windows.Input.ICommand {
		public bool CanExecute(object parameter) {
			return true;
		}

		/// <summary>
		/// CanExecute is always true, so change notifications are never raised and the accessors
		/// keep no handlers.
		/// </summary>
		event System.EventHandler System.Windows.Input.ICommand.CanExecuteChanged {
			add {
			}
			remove {
			}
		}

		public void Execute(object parameter) {
			// Get the parameter, this is the command button
			var btn = parameter as RibbonButton;
			if (btn != null) {
				// Get the parameter, this is the command button command string
				var args = btn.CommandParameter.ToString();

				// Get the Cancels required
				var cancels = GetCancels();

				// Send the command string with the cancels to the active document command line and execute
				Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(cancels + args, true, false, false);
			}
		}

		private string GetCancels() {
			// Make sure the CANCELS get to the command line, stops commands getting mixed up.
			var cancels = "";
			var cmdnames = (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CMDNAMES");
			// An empty CMDNAMES means no command is running, so no cancel is sent.
			if (cmdnames.Length > 0) {
				// One cancel per quote-separated name: "LINE'ZOOM" splits into 2 parts and yields
				// two cancels, ending the transparent command and the one beneath it.
				var t = cmdnames.Split(new char[] { '\'' }).Length;
				for (int cnt = 0; cnt < t; cnt++) {
					cancels = cancels + "\x03";
				}
			}
			return cancels;
		}
	}
}
