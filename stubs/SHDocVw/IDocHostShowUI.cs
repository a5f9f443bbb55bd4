// Stand-in declaration of a Windows COM interface (MSHTML's IDocHostShowUI), in place of the
// interop assembly: the browser asks its site through it before it shows a message box.
using System;
using System.Runtime.InteropServices;

namespace SHDocVw
{
    /// <summary>
    /// Lets the hosting site show or suppress the browser's message boxes and help.
    /// </summary>
    [ComImport, Guid("C4D244B0-D43E-11CF-893B-00AA00BDCE1A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDocHostShowUI
    {
        /// <summary>
        /// Returns S_OK when the host handled the message, S_FALSE to let the browser show it.
        /// </summary>
        [PreserveSig]
        int ShowMessage(IntPtr hwnd, [MarshalAs(UnmanagedType.LPWStr)] string lpstrText,
            [MarshalAs(UnmanagedType.LPWStr)] string lpstrCaption, uint dwType,
            [MarshalAs(UnmanagedType.LPWStr)] string lpstrHelpFile, uint dwHelpContext, out int lpResult);

        /// <summary>
        /// Second slot of the interface; declared so that the table matches.
        /// </summary>
        [PreserveSig]
        int ShowHelp(IntPtr hwnd, [MarshalAs(UnmanagedType.LPWStr)] string pszHelpFile, uint uCommand,
            uint dwData, POINT ptMouse, [MarshalAs(UnmanagedType.IDispatch)] object pDispatchObjectHit);
    }

    /// <summary>
    /// The Windows POINT structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;
        public int y;
    }
}
