/*
 * Creating a BackgroundCopyManager object instantiates the service's manager, and casting it to
 * IBackgroundCopyManager gives CreateJob, GetJob and EnumJobs. A job is filled with AddFile or
 * AddFileSet, started with Resume, watched through GetState, GetProgress and GetError, and ended
 * with Complete or Cancel. The structs and enums mirror the native layouts and numbers so they can
 * cross the interop boundary as they are.
 */
using System;
using System.Runtime.InteropServices;

namespace TeltaTia.BitsUpdate
{
    // COM declarations of the Background Intelligent Transfer Service (bits.h) that
    // BitsUpdater.HandleBITS uses; each interface lists its methods in vtable order.

    [ComImport, Guid("4991D34B-80A1-4291-83B6-3328366B9097")]
    internal class BackgroundCopyManager
    {
    }

    /// <summary>
    /// Every method here is declared void without PreserveSig, so a failing HRESULT is raised as a
    /// COMException instead of being returned.
    /// </summary>
    [ComImport, Guid("5CE34C0D-0DC9-4C1F-897C-DAA1B78CEE7C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IBackgroundCopyManager
    {
        /// <summary>
        /// A new job starts suspended, and no file is transferred until Resume is called on it.
        /// </summary>
        void CreateJob([MarshalAs(UnmanagedType.LPWStr)] string DisplayName, BG_JOB_TYPE Type, out Guid pJobId, [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyJob ppJob);
        void GetJob(ref Guid jobID, [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyJob ppJob);
        /// <summary>
        /// A dwFlags of 0 lists the calling user's jobs; 1 asks for every user's jobs and needs
        /// administrator rights.
        /// </summary>
        void EnumJobs(uint dwFlags, [MarshalAs(UnmanagedType.Interface)] out IEnumBackgroundCopyJobs ppEnum);
        void GetErrorDescription([MarshalAs(UnmanagedType.Error)] int hResult, uint LanguageId, [MarshalAs(UnmanagedType.LPWStr)] out string pErrorDescription);
    }

    [ComImport, Guid("37668D37-507E-4160-9316-26306D150B12"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IBackgroundCopyJob
    {
        /// <summary>
        /// SizeParamIndex 0 makes the marshaller size the array from cFileCount, so the count must
        /// equal pFileSet.Length.
        /// </summary>
        void AddFileSet(uint cFileCount, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] _BG_FILE_INFO[] pFileSet);
        /// <summary>
        /// LocalName must be a full local path; RemoteUrl is an HTTP, HTTPS or UNC name.
        /// </summary>
        void AddFile([MarshalAs(UnmanagedType.LPWStr)] string RemoteUrl, [MarshalAs(UnmanagedType.LPWStr)] string LocalName);
        void EnumFiles([MarshalAs(UnmanagedType.Interface)] out IEnumBackgroundCopyFiles pEnum);
        void Suspend();
        void Resume();
        void Cancel();
        /// <summary>
        /// Needed after BG_JOB_STATE_TRANSFERRED: only then are the downloaded files put in place
        /// and the job acknowledged. Cancel instead discards the partial files.
        /// </summary>
        void Complete();
        /// <summary>
        /// Takes an out parameter, so it overloads object.GetType rather than replacing it.
        /// </summary>
        void GetId(out Guid pVal);
        void GetType(out BG_JOB_TYPE pVal);
        /// <summary>
        /// BytesTotal is ulong.MaxValue while the size is unknown, so test for that before
        /// computing a share. Example: 512 of 2048 bytes is 25%.
        /// </summary>
        void GetProgress(out _BG_JOB_PROGRESS pVal);
        void GetTimes(out _BG_JOB_TIMES pVal);
        void GetState(out BG_JOB_STATE pVal);
        /// <summary>
        /// Only meaningful in the ERROR and TRANSIENT_ERROR states; in other states the call fails
        /// and throws.
        /// </summary>
        void GetError([MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyError ppError);
        void GetOwner([MarshalAs(UnmanagedType.LPWStr)] out string pVal);
        void SetDisplayName([MarshalAs(UnmanagedType.LPWStr)] string Val);
        void GetDisplayName([MarshalAs(UnmanagedType.LPWStr)] out string pVal);
        void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string Val);
        void GetDescription([MarshalAs(UnmanagedType.LPWStr)] out string pVal);
        void SetPriority(BG_JOB_PRIORITY Val);
        void GetPriority(out BG_JOB_PRIORITY pVal);
        /// <summary>
        /// A bit mask that chooses which job events reach the interface set by SetNotifyInterface.
        /// </summary>
        void SetNotifyFlags(uint Val);
        void GetNotifyFlags(out uint pVal);
        void SetNotifyInterface([MarshalAs(UnmanagedType.IUnknown)] object Val);
        void GetNotifyInterface([MarshalAs(UnmanagedType.IUnknown)] out object pVal);
        /// <summary>
        /// Seconds to wait before retrying after a transient error.
        /// </summary>
        void SetMinimumRetryDelay(uint Seconds);
        void GetMinimumRetryDelay(out uint Seconds);
        /// <summary>
        /// Seconds without progress before a transient error becomes the fatal ERROR state.
        /// </summary>
        void SetNoProgressTimeout(uint Seconds);
        void GetNoProgressTimeout(out uint Seconds);
        void GetErrorCount(out uint Errors);
        void SetProxySettings(BG_JOB_PROXY_USAGE ProxyUsage, [MarshalAs(UnmanagedType.LPWStr)] string ProxyList, [MarshalAs(UnmanagedType.LPWStr)] string ProxyBypassList);
        void GetProxySettings(out BG_JOB_PROXY_USAGE pProxyUsage, [MarshalAs(UnmanagedType.LPWStr)] out string pProxyList, [MarshalAs(UnmanagedType.LPWStr)] out string pProxyBypassList);
        void TakeOwnership();
    }

    [ComImport, Guid("19C613A0-FCB8-4F28-81AE-897C3D078F81"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IBackgroundCopyError
    {
        void GetError(out BG_ERROR_CONTEXT pContext, [MarshalAs(UnmanagedType.Error)] out int pCode);
        void GetFile([MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyFile pVal);
        void GetErrorDescription(uint LanguageId, [MarshalAs(UnmanagedType.LPWStr)] out string pErrorDescription);
        void GetErrorContextDescription(uint LanguageId, [MarshalAs(UnmanagedType.LPWStr)] out string pContextDescription);
        void GetProtocol([MarshalAs(UnmanagedType.LPWStr)] out string pProtocol);
    }

    [ComImport, Guid("01B7BD23-FB88-4A77-8490-5891D3E4653A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IBackgroundCopyFile
    {
        void GetRemoteName([MarshalAs(UnmanagedType.LPWStr)] out string pVal);
        void GetLocalName([MarshalAs(UnmanagedType.LPWStr)] out string pVal);
        void GetProgress(out _BG_FILE_PROGRESS pVal);
    }

    [ComImport, Guid("1AF4F612-3B71-466F-8F58-7B6F73AC57AD"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IEnumBackgroundCopyJobs
    {
        /// <summary>
        /// rgelt is one interface, not an array, so celt must be 1; pceltFetched is 0 once the
        /// enumeration is exhausted.
        /// </summary>
        void Next(uint celt, [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyJob rgelt, out uint pceltFetched);
        void Skip(uint celt);
        void Reset();
        void Clone([MarshalAs(UnmanagedType.Interface)] out IEnumBackgroundCopyJobs ppenum);
        void GetCount(out uint puCount);
    }

    [ComImport, Guid("CA51E165-C365-424C-8D41-24AAA4FF3C40"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IEnumBackgroundCopyFiles
    {
        void Next(uint celt, [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyFile rgelt, out uint pceltFetched);
        void Skip(uint celt);
        void Reset();
        void Clone([MarshalAs(UnmanagedType.Interface)] out IEnumBackgroundCopyFiles ppenum);
        void GetCount(out uint puCount);
    }

    /// <summary>
    /// Each field becomes a pointer to a UTF-16 string, as the native file-info struct expects.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct _BG_FILE_INFO
    {
        [MarshalAs(UnmanagedType.LPWStr)] public string RemoteName;
        [MarshalAs(UnmanagedType.LPWStr)] public string LocalName;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct _BG_JOB_PROGRESS
    {
        /// <summary>
        /// The ulong fields match the native 64-bit counters; their order and widths must stay as
        /// declared for the sequential layout to line up.
        /// </summary>
        public ulong BytesTotal;
        public ulong BytesTransferred;
        public uint FilesTotal;
        public uint FilesTransferred;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct _BG_FILE_PROGRESS
    {
        public ulong BytesTotal;
        public ulong BytesTransferred;
        /// <summary>
        /// A native BOOL: nonzero once this file has fully arrived.
        /// </summary>
        public int Completed;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct _BG_JOB_TIMES
    {
        /// <summary>
        /// Each FILETIME counts 100-nanosecond ticks since 1601 UTC, split into two 32-bit halves.
        /// DateTime.FromFileTimeUtc(((long)high &lt;&lt; 32) | (uint)low) converts it.
        /// </summary>
        public System.Runtime.InteropServices.ComTypes.FILETIME CreationTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME ModificationTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME TransferCompletionTime;
    }

    /// <summary>
    /// These numbers must match the native header, since each enum crosses the boundary as its
    /// integer value.
    /// </summary>
    internal enum BG_JOB_TYPE
    {
        BG_JOB_TYPE_DOWNLOAD = 0,
        BG_JOB_TYPE_UPLOAD = 1,
        BG_JOB_TYPE_UPLOAD_REPLY = 2
    }

    /// <summary>
    /// The service retries TRANSIENT_ERROR by itself. ERROR waits for Resume or Cancel, and
    /// TRANSFERRED still needs Complete to reach ACKNOWLEDGED.
    /// </summary>
    internal enum BG_JOB_STATE
    {
        BG_JOB_STATE_QUEUED = 0,
        BG_JOB_STATE_CONNECTING = 1,
        BG_JOB_STATE_TRANSFERRING = 2,
        BG_JOB_STATE_SUSPENDED = 3,
        BG_JOB_STATE_ERROR = 4,
        BG_JOB_STATE_TRANSIENT_ERROR = 5,
        BG_JOB_STATE_TRANSFERRED = 6,
        BG_JOB_STATE_ACKNOWLEDGED = 7,
        BG_JOB_STATE_CANCELLED = 8
    }

    internal enum BG_JOB_PRIORITY
    {
        /// <summary>
        /// Lower numbers mean higher priority.
        /// </summary>
        BG_JOB_PRIORITY_FOREGROUND = 0,
        BG_JOB_PRIORITY_HIGH = 1,
        BG_JOB_PRIORITY_NORMAL = 2,
        BG_JOB_PRIORITY_LOW = 3
    }

    internal enum BG_JOB_PROXY_USAGE
    {
        BG_JOB_PROXY_USAGE_PRECONFIG = 0,
        BG_JOB_PROXY_USAGE_NO_PROXY = 1,
        /// <summary>
        /// Only OVERRIDE uses the proxy and bypass lists passed to SetProxySettings; the other
        /// values take null lists.
        /// </summary>
        BG_JOB_PROXY_USAGE_OVERRIDE = 2,
        BG_JOB_PROXY_USAGE_AUTODETECT = 3
    }

    internal enum BG_ERROR_CONTEXT
    {
        /// <summary>
        /// Tells where a job error arose, for example LOCAL_FILE for the destination file and
        /// REMOTE_FILE for the server side.
        /// </summary>
        BG_ERROR_CONTEXT_NONE = 0,
        BG_ERROR_CONTEXT_UNKNOWN = 1,
        BG_ERROR_CONTEXT_GENERAL_QUEUE_MANAGER = 2,
        BG_ERROR_CONTEXT_QUEUE_MANAGER_NOTIFICATION = 3,
        BG_ERROR_CONTEXT_LOCAL_FILE = 4,
        BG_ERROR_CONTEXT_REMOTE_FILE = 5,
        BG_ERROR_CONTEXT_GENERAL_TRANSPORT = 6,
        BG_ERROR_CONTEXT_REMOTE_APPLICATION = 7
    }
}
