// Stand-in for the UrlHistoryLibrary wrapper, with stand-in declarations of Windows COM interfaces
// (Internet Explorer's history store): enumerates the URLs of IUrlHistoryStg2. Only Windows has
// that store; elsewhere creating the wrapper fails because the COM class is not registered.
using System;
using System.Runtime.InteropServices;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;

namespace UrlHistoryLibrary
{
    /// <summary>
    /// Internet Explorer's URL history.
    /// </summary>
    public class UrlHistoryWrapperClass
    {
        private IUrlHistoryStg2 urlHistory;

        public UrlHistoryWrapperClass()
        {
            urlHistory = (IUrlHistoryStg2)new UrlHistory();
        }

        /// <summary>
        /// Enumerates every URL of the history.
        /// </summary>
        public STATURLEnumerator GetEnumerator()
        {
            IEnumSTATURL enumUrls;
            urlHistory.EnumUrls(out enumUrls);
            return new STATURLEnumerator(enumUrls);
        }

        /// <summary>
        /// Walks an IEnumSTATURL one entry at a time.
        /// </summary>
        public class STATURLEnumerator
        {
            private IEnumSTATURL enumUrls;
            private STATURL current;

            internal STATURLEnumerator(IEnumSTATURL enumUrls)
            {
                this.enumUrls = enumUrls;
            }

            public STATURL Current
            {
                get { return current; }
            }

            /// <summary>
            /// Fetches the next entry; false when there is none left.
            /// </summary>
            public bool MoveNext()
            {
                STATURL next = new STATURL();
                next.cbSize = (uint)Marshal.SizeOf(typeof(STATURL));
                int fetched;
                if (enumUrls.Next(1, ref next, out fetched) != 0 || fetched != 1)
                {
                    return false;
                }
                current = next;
                return true;
            }
        }
    }

    /// <summary>
    /// One history entry (the Windows STATURL structure).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct STATURL
    {
        internal uint cbSize;
        [MarshalAs(UnmanagedType.LPWStr)] internal string pwcsUrl;
        [MarshalAs(UnmanagedType.LPWStr)] internal string pwcsTitle;
        internal FILETIME ftLastVisited;
        internal FILETIME ftLastUpdated;
        internal FILETIME ftExpires;
        internal uint dwFlags;

        public string URL
        {
            get { return pwcsUrl; }
        }
    }

    /// <summary>
    /// CLSID_CUrlHistory, the history store's COM class.
    /// </summary>
    [ComImport, Guid("3C374A40-BAE4-11CF-BF7D-00AA006946EE")]
    internal class UrlHistory
    {
    }

    /// <summary>
    /// The history store; the slots before EnumUrls are declared so that the table matches.
    /// </summary>
    [ComImport, Guid("AFA0DC11-C313-11D0-831A-00C04FD5AE38")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IUrlHistoryStg2
    {
        void AddUrl([MarshalAs(UnmanagedType.LPWStr)] string pocsUrl, [MarshalAs(UnmanagedType.LPWStr)] string pocsTitle, uint dwFlags);
        void DeleteUrl([MarshalAs(UnmanagedType.LPWStr)] string pocsUrl, uint dwFlags);
        void QueryUrl([MarshalAs(UnmanagedType.LPWStr)] string pocsUrl, uint dwFlags, ref STATURL lpSTATURL);
        void BindToObject([MarshalAs(UnmanagedType.LPWStr)] string pocsUrl, ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppvOut);
        void EnumUrls(out IEnumSTATURL ppEnum);
    }

    /// <summary>
    /// Enumerator over the history's entries; only Next, its first slot, is used.
    /// </summary>
    [ComImport, Guid("3C374A42-BAE4-11CF-BF7D-00AA006946EE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IEnumSTATURL
    {
        [PreserveSig]
        int Next(int celt, ref STATURL rgelt, out int pceltFetched);
    }
}
