using System;

namespace TrackBack.Crawler.ExtendedWebbrowser
{
    /// <summary>
    /// The flags (NWMF) that Internet Explorer's NewWindow3 event passes about a new window.
    /// </summary>
    [Flags]
    public enum UrlContext
    {
        None = 0x0,
        Unloading = 0x1,
        UserInited = 0x2,
        UserFirstInited = 0x4,
        OverrideKey = 0x8,
        ShowHelp = 0x10,
        HtmlDialog = 0x20,
        FromDialogChild = 0x40,
        UserRequested = 0x80,
        UserAllowed = 0x100
    }
}
