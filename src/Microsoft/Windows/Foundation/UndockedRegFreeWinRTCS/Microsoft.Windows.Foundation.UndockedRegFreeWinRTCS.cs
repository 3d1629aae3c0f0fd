using System.Runtime.InteropServices;

namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS
{
    /// <summary>
    /// P/Invoke entry points for the Windows App Runtime; the runtime must load before WinRT types
    /// are used.
    /// </summary>
    internal static class NativeMethods
    {
        // Ensure the Windows App Runtime Main DLL is loaded into the process.
        [DllImport("Microsoft.WindowsAppRuntime.dll", ExactSpelling = true, PreserveSig = true, CharSet = CharSet.Unicode)]
        internal static extern int WindowsAppRuntime_EnsureIsLoaded();
    }
}
