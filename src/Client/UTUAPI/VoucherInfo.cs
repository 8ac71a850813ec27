/*
 * COM-visible holder for the fields of one voucher. U8 callers fill it for ShowVoucherChatRoom,
 * ShowChatRoomByXML builds it from XML, and UTUControl copies it into a VoucherInfoContract with
 * nulls turned into empty strings.
 */
using System;
using System.Runtime.InteropServices;
using UFIDA.U8.ECE.UTU.API;

namespace UFIDA.U8.ECE.UTU.Client.UTUAPI
{
    [ProgId("UFIDA.U8.UTU.Client.UTUAPI.VoucherInfo")]
    [ComVisible(true), Guid("D1F2C61E-53E4-4EE9-8A94-B959851D76B0"), ClassInterface(ClassInterfaceType.AutoDual)]
    public class VoucherInfo : UTUObjectSafety, IVoucherInfo
    {
        #region IVoucherInfo 成员

        public string VoucherID { get; set; }

        public string VoucherCode { get; set; }

        public string Name { get; set; }

        public string Content { get; set; }

        public string DocType { get; set; }


        public string CurrentUserID { get; set; }

        /// <summary>
        /// Overwritten by UTUControl.ShowChatRoom with the login token whenever that token is not
        /// empty.
        /// </summary>
        public string SystemToken { get; set; }

        /// <summary>
        /// An empty value makes the chat-room methods open the voucher discussion; a non-empty one
        /// drops the voucher and opens a plain chat.
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// When filled from XML this holds the whole Summary element's markup, not just its text.
        /// </summary>
        string _summaryInfo;
        /// <summary>
        /// 摘要信息
        /// </summary>
        public string SummaryInfo
        {
            get
            {
                return _summaryInfo;
            }
            set
            {
                _summaryInfo = value;
            }
        }


        string _cmdLine;
        /// <summary>
        /// 业务窗口执行CMD
        /// </summary>
        public string CmdLine
        {
            get
            {
                return _cmdLine;
            }
            set
            {
                _cmdLine = value;
            }
        }

        #endregion
    }
}
