// Stand-in declaration of a Windows COM interface (Internet Explorer's browser events), in place of
// the SHDocVw interop assembly: only the events that ExtWebBrowser handles, with their DispIds.
using System.Runtime.InteropServices;

namespace SHDocVw
{
    /// <summary>
    /// The event dispinterface of Internet Explorer's WebBrowser control.
    /// </summary>
    [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DWebBrowserEvents2
    {
        [DispId(104)]
        void DownloadComplete();

        [DispId(106)]
        void DownloadBegin();

        [DispId(271)]
        void NavigateError([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In] ref object URL,
            [In] ref object Frame, [In] ref object StatusCode, [In, Out] ref bool Cancel);

        [DispId(273)]
        void NewWindow3([In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp, [In, Out] ref bool Cancel,
            [In] uint dwFlags, [In, MarshalAs(UnmanagedType.BStr)] string bstrUrlContext,
            [In, MarshalAs(UnmanagedType.BStr)] string bstrUrl);
    }
}
