/*
 * Creates the Reactors first, because building RibbonTools reads Program.reactors, then loads the
 * ribbon.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;

namespace QuareLio {
	public class Initialization : IExtensionApplication {
		public void Initialize() {
			Program.reactors = new Reactors();
			Commands.PridaLorLoadRibbon();
		}

		public void Terminate() {

		}
	}
}
