/*
 * Defines the COM-visible interfaces a host program calls. IUTUClientMain logs in and opens chat
 * or voucher-discussion windows, and IVoucherInfo carries a voucher's fields into
 * ShowVoucherChatRoom. The fixed GUIDs are the COM identities that hosts bind to, so changing them
 * breaks already registered callers.
 */
using System;
using System.Runtime.InteropServices;

namespace UFIDA.U8.ECE.UTU.Client.UTUAPI
{
    /// <summary>
    /// 宿主程序调用的UTU客户端接口
    /// </summary>
    [ComVisible(true), Guid("970494E8-5215-43A1-958F-94CCE6F65800")]
    public interface IUTUClientMain
    {
        void Login(string userID, string password, string token, string server);

        void LoginByXML(string loginInfo);

        /// <summary>
        /// In the tests, loginInfo is an XML Login element and toUsers is a ToUsers element with
        /// User children. An empty loginInfo only logs an error and starts no client process.
        /// </summary>
        void ShowVoucherChatRoom(string systemID, string loginInfo, string toUsers, IVoucherInfo voucherInfo);

        void ShowChatRoomByXML(string systemID, string vouchInfo);

        /// <summary>
        /// The tests expect quotes and angle brackets to be XML-escaped, and null to give an empty
        /// string.
        /// </summary>
        string ConvertU8Token(string u8Token);
    }

    /// <summary>
    /// 单据信息
    /// </summary>
    [ComVisible(true), Guid("375A9A85-D598-4809-927B-8286D9EEF454")]
    public interface IVoucherInfo
    {
        string VoucherID { get; set; }

        string VoucherCode { get; set; }

        string Name { get; set; }

        string Content { get; set; }

        string DocType { get; set; }

        string CurrentUserID { get; set; }

        string SystemToken { get; set; }

        string FieldName { get; set; }

        string SummaryInfo { get; set; }

        string CmdLine { get; set; }
    }
}
