using System;
using System.Runtime.InteropServices;

namespace IxviVex
{
    // The OLE message filter interface (ole32) that MessageFilter (001 ActClass_Users.cs, built here) and
    // IxviVex.Office.MessageFilter (001) implement and pass to CoRegisterMessageFilter; no file held it.
    [ComImport, Guid("00000016-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleMessageFilter
    {
        [PreserveSig]
        int HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo);

        [PreserveSig]
        int RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType);

        [PreserveSig]
        int MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType);
    }
}
