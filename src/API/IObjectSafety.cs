/*
 * Declares the standard COM IObjectSafety interface and its option flags, which a script host
 * queries before it calls or initializes a control. UTUClientMainTests expects UTUClientMain to
 * implement it and to report both flags.
 */
using System;
using System.Runtime.InteropServices;

namespace UFIDA.U8.ECE.UTU.API
{
    /// <summary>
    /// IObjectSafety 的安全选项
    /// </summary>
    [Flags]
    public enum ObjectSafetyOptions
    {
        /// <summary>
        /// The two flags are ORed together, so a control that reports both of them gives 1 | 2 = 3.
        /// </summary>
        INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001,
        INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002
    }

    /// <summary>
    /// COM 标准接口：告诉脚本宿主控件可以安全地调用和初始化
    /// </summary>
    [ComImport, Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectSafety
    {
        /// <summary>
        /// PreserveSig hands the status code back as the return value instead of turning it into an
        /// exception, and the tests expect 0 here.
        /// </summary>
        [PreserveSig]
        long GetInterfaceSafetyOptions(ref Guid iid, out int pdwSupportedOptions, out int pdwEnabledOptions);

        [PreserveSig]
        long SetInterfaceSafetyOptions(ref Guid iid, int dwOptionSetMask, int dwEnabledOptions);
    }
}
