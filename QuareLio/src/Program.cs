/*
 * Shared Reactors instance, which RibbonTools reads to park or find a deferred tab.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;

namespace QuareLio {
	static class Program {
		internal static Reactors reactors;
	}
}
