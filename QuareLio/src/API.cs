/*
 * Registers ribbon buttons that run a command string. AddButton decodes one image buffer at 16 and
 * 24 pixels, finds or creates the Apps panel on the PridaLor tab, and adds the button. It then
 * records the arguments in the static list. Reactors replays that list through AddButtonInternal
 * when the workspace changes, which adds the buttons again without recording them twice.
 */
using System;
using System.Collections.Generic;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.Windows;


namespace QuareLio {
	public class API {
		internal static List<Tuple<string,string,byte[]>> buttons = new List<Tuple<string,string,byte[]>>();

		public void AddButton(string cmd, string name, byte[] image) {
			AddButtonInternal(cmd, name, image);
			buttons.Add(new Tuple<string,string,byte[]>(cmd, name, image));
		}

		internal void AddButtonInternal(string cmd, string name, byte[] image) {
			var btnimage16 = RibbonTools.ImageFromBuffer(image, 16);
			var btnimage24 = RibbonTools.ImageFromBuffer(image, 24);

			RibbonTools tools = new RibbonTools();
			var panel = tools.HasPanel("Apps");
			if (panel == null) {
				panel = tools.AddPanel("Apps");
			}
			var button = tools.AddButton(btnimage16, btnimage24, name, true,
					System.Windows.Controls.Orientation.Horizontal, RibbonItemSize.Large, cmd);
			tools.AddButtonToPanel(panel, button);
		}
	}
}
