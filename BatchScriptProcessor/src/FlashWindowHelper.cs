using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace BatchScriptProcessor;

/// <summary>
/// Flashes AutoCAD's window in the taskbar to call the user back, until told to stop.
/// </summary>
public class FlashWindowHelper
{
    private const uint FLASHW_STOP = 0;
    private const uint FLASHW_ALL = 3;
    private const uint FLASHW_TIMERNOFG = 12;

    private readonly Window window;

    public FlashWindowHelper(Window window)
    {
        this.window = window;
    }

    public void FlashApplicationWindow() => Flash(FLASHW_ALL | FLASHW_TIMERNOFG);

    public void StopFlashing() => Flash(FLASHW_STOP);

    private void Flash(uint flags)
    {
        // AutoCAD owns the windows it shows; one shown on its own falls back to AutoCAD's process.
        var hwnd = new WindowInteropHelper(window).Owner;
        if (hwnd == IntPtr.Zero)
            hwnd = Process.GetCurrentProcess().MainWindowHandle;
        var info = new FLASHWINFO { cbSize = (uint)Marshal.SizeOf<FLASHWINFO>(), hwnd = hwnd, dwFlags = flags, uCount = uint.MaxValue };
        FlashWindowEx(ref info);
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct FLASHWINFO
    {
        public uint cbSize;
        public IntPtr hwnd;
        public uint dwFlags;
        public uint uCount;
        public uint dwTimeout;
    }

    [DllImport("user32.dll")]
    private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);
}
