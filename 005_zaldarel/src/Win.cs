/*
 * Declares P/Invoke bindings to Windows for enumerating top-level windows, reading a window's
 * parent and its owning thread and process, and setting the thread's last-error code.
 */
using System;
using System.Runtime.InteropServices;

namespace zaldarel
{
    public class Win
    {
        /// <summary>
        /// EnumWindows keeps calling this callback while it returns true and stops when it returns
        /// false.
        /// </summary>
        public delegate bool WNDENUMPROC(IntPtr hwnd, uint lParam);
        [DllImport("User32.dll", SetLastError = true)]
        public static extern bool EnumWindows(WNDENUMPROC lpEnumFunc, uint lParam);
        [DllImport("User32.dll", SetLastError = true)]
        public static extern IntPtr GetParent(IntPtr hWnd);
        /// <summary>
        /// Returns the thread id and writes the process id through the ref argument.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, ref uint lpdwProcessId);

        [DllImport("Kernel32.dll")]
        public static extern void SetLastError(uint dwErrCode);
    }
}
