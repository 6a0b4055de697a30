using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using System.Windows.Threading;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace BatchScriptProcessor;

public class Commands
{
    private const int WM_CHAR = 0x0102;

    /// <summary>
    /// Set from the start of a run until its last drawing is done or it is cancelled.
    /// </summary>
    private static Status? status;
    private static BSPFile? current;
    private static PaletteSet? palette;
    private static CaptureView? capture;

    /// <summary>
    /// Shows the main window. A capture, step-through or cancelled run still going on is ended
    /// first; a script run starts when the window closes, at the scheduled time if that is to come.
    /// </summary>
    [CommandMethod("BATCHSCR", CommandFlags.Session)]
    public static void BatchScr()
    {
        EndCapture();
        EndRun();

        var window = new MainWindow(Program.Settings);
        Application.ShowModalWindow(window);

        if (Program.InCapture || Program.InDebug)
        {
            ShowCapture();
            return;
        }
        if (!window.DoRunScript)
            return;

        status = new Status();
        Program.BaseDocument = AcadApp.DocumentManager.MdiActiveDocument;
        var wait = Program.Settings.ScheduleToRunAt - DateTime.Now;
        if (wait > TimeSpan.Zero)
        {
            var timer = new DispatcherTimer { Interval = wait.Value };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                Program.BaseDocument.SendStringToExecute("BSP_DO_NEXT ", true, false, false);
            };
            timer.Start();
        }
        else
            Program.BaseDocument.SendStringToExecute("BSP_DO_NEXT ", true, false, false);
    }

    /// <summary>
    /// Ends the drawing just processed and opens the next one to do, whose script then runs
    /// followed by this command again. With none left the main window comes back.
    /// </summary>
    [CommandMethod("BSP_DO_NEXT", CommandFlags.Session)]
    public static void DoNext()
    {
        if (status == null)
            return;
        if (current != null)
        {
            current.Status = status.TimedOut ? FileStatus.TimeoutExpired : FileStatus.Done;
            CloseProcessingDocument();
        }

        var files = Program.Settings.Files;
        while ((current = files.FirstOrDefault(f => f.Status == FileStatus.ToDo)) != null)
        {
            try
            {
                var doc = AcadApp.DocumentManager.Open(current.Filename, false);
                if (doc.IsReadOnly && !Program.Settings.ProcessReadOnlyOrLockedFiles)
                {
                    current.Status = FileStatus.Locked;
                    doc.CloseAndDiscard();
                    continue;
                }
                Program.ProcessingDocument = doc;
            }
            catch (System.Exception ex)
            {
                Program.Log($"Exception: {ex}");
                current.Status = FileStatus.FailedToOpen;
                continue;
            }

            if (!status.IsVisible)
                Application.ShowModelessWindow(status);
            status.DoNext(current, files.IndexOf(current), files.Count);
            Program.ProcessingDocument.SendStringToExecute($"_.SCRIPT \"{Program.Settings.ScriptFilename}\"\nBSP_DO_NEXT ", true, false, false);
            return;
        }

        EndRun();
        Program.BaseDocument?.SendStringToExecute("BATCHSCR ", true, false, false);
    }

    /// <summary>
    /// A file still being processed was cancelled from the Status window.
    /// </summary>
    private static void EndRun()
    {
        if (status == null)
            return;
        if (current != null)
            current.Status = FileStatus.Canceled;
        CloseProcessingDocument();
        status.Stop();
        status.Close();
        status = null;
        current = null;
    }

    private static void CloseProcessingDocument()
    {
        Program.ProcessingDocument?.CloseAndDiscard();
        Program.ProcessingDocument = null;
    }

    /// <summary>
    /// The capture view in a palette: in a capture each character typed into AutoCAD is added to
    /// the script, in a step-through it runs the script line by line.
    /// </summary>
    private static void ShowCapture()
    {
        capture = new CaptureView(Program.Settings);
        palette = new PaletteSet(Program.InDebug ? "BSP Step Through" : "BSP Capture");
        palette.AddVisual("Script", capture);
        palette.Visible = true;
        if (Program.InCapture)
            Application.PreTranslateMessage += Application_PreTranslateMessage;
    }

    private static void Application_PreTranslateMessage(object? sender, PreTranslateMessageEventArgs e)
    {
        if (e.Message.message == WM_CHAR)
            capture?.DoKeyPress((char)(int)e.Message.wParam);
    }

    private static void EndCapture()
    {
        Application.PreTranslateMessage -= Application_PreTranslateMessage;
        if (palette != null)
            palette.Visible = false;
        palette = null;
        capture = null;
        Program.InCapture = false;
        Program.InDebug = false;
    }
}
