using System.Diagnostics;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;

namespace BatchScriptProcessor;

/// <summary>
/// What the windows and commands share while AutoCAD runs the plug-in.
/// </summary>
public static class Program
{
    /// <summary>
    /// Read from the settings file on first use, or created in it, so that every change is kept.
    /// </summary>
    public static BSPSettings Settings => field ??= LoadSettings(
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BatchScriptProcessor", "Settings.json"));

    public static string Version { get; } = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

    /// <summary>
    /// The example scripts shipped beside the assembly.
    /// </summary>
    public static string QuickScriptsLocation { get; } =
        Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "QuickScripts");

    public static bool InCapture { get; set; }

    public static bool InDebug { get; set; }

    /// <summary>
    /// The drawing that the script runs in; null between files.
    /// </summary>
    public static Document? ProcessingDocument { get; set; }

    /// <summary>
    /// The drawing that was active when the run began; the run's own commands are sent to it.
    /// </summary>
    public static Document? BaseDocument { get; set; }

    public static void Log(string message) => Trace.WriteLine(message, "BSP");

    /// <summary>
    /// BATCHSCR shows the capture once the main window has closed.
    /// </summary>
    public static void StartCapture() => InCapture = true;

    public static void StartStepThru() => InDebug = true;

    public static BSPSettings LoadSettings(string filename)
    {
        if (File.Exists(filename))
            return BSPSettings.Load(filename);
        Directory.CreateDirectory(Path.GetDirectoryName(filename));
        return BSPSettings.Create(filename);
    }
}
