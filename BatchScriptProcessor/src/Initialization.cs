using System.Reflection;
using Autodesk.AutoCAD.Runtime;

namespace BatchScriptProcessor;

/// <summary>
/// Started by AutoCAD when it loads the plug-in, after QuareLio.
/// </summary>
public class Initialization : IExtensionApplication
{
    public void Initialize()
    {
        var assembly = Assembly.GetExecutingAssembly();
        Licensing.Initialize(Path.GetDirectoryName(assembly.Location), Program.Version);

        using var icon = new MemoryStream();
        assembly.GetManifestResourceStream("BatchScriptProcessor.Blank.png").CopyTo(icon);
        // The trailing space ends the command name on AutoCAD's command line.
        new QuareLio.API().AddButton("BATCHSCR ", "Batch Script", icon.ToArray());
    }

    public void Terminate()
    {
    }
}
