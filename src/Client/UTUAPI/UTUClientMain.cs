/*
 * COM entry point that U8 callers use to start the UTU client or to open a discussion window about
 * a voucher. Login and LoginByXML only launch UFIDA.U8.ECE.UTU.exe with escaped /p, /u, /s and /t
 * switches. The chat-room methods parse XML into credentials, a recipient list, per-recipient
 * roles and voucher data, then hand everything to one shared UTUControl. Whether the voucher or
 * only a plain chat is shown depends on whether FieldName is empty and whether any recipient was
 * parsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UFIDA.U8.ECE.UTU.API;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using UFIDA.U8.ECE.UTU.Common;
using System.Diagnostics;
using UFIDA.U8.ECE.UTU.API.Resource;

namespace UFIDA.U8.ECE.UTU.Client.UTUAPI
{
    [ProgId("UFIDA.U8.UTU.Client.UTUAPI.UTUClientMain")]
    [ComVisible(true), Guid("338876D3-BDA6-4C75-B3AC-C63D3A063F43"), ClassInterface(ClassInterfaceType.AutoDual)]
    public class UTUClientMain : UTUObjectSafety, IUTUClientMain
    {


        /// <summary>
        /// A single control serves every call on this object, so each ShowChatRoom call replaces
        /// the pending request kept in it.
        /// </summary>
        readonly UTUControl _messageControler = new UTUControl();

        #region IUTUClientMain 成员

        public void Login(string userID, string password, string token, string server)
        {
            string utuExePath = Utlis.GetFilePath("UFIDA.U8.ECE.UTU.exe");
            Utlis.WriteLog("utu的路径:" + utuExePath, LogLevelEnum.Log);
            // Every value goes through GetUTUCmdParamValue and sits inside double quotes, so
            // spaces, quotes and backslashes reach the exe as one argument each.
            ProcessStartInfo processStartInfo = new ProcessStartInfo(utuExePath)
            {
                Arguments = string.Format(" \"/p:{0}\" \"/u:{1}\" \"/s:{2}\" \"/t:{3}\"",
                UTUControl.GetUTUCmdParamValue(password), UTUControl.GetUTUCmdParamValue(userID), UTUControl.GetUTUCmdParamValue(server), UTUControl.GetUTUCmdParamValue(token))
            };

            Process process = new Process();
            process.StartInfo = processStartInfo;
            process.Start();
            // Dispose only releases this Process object; the started exe keeps running.
            process.Dispose();
        }

        public void LoginByXML(string loginInfo)
        {
            XDocument xDoc = XDocument.Parse(loginInfo);

            string userID = Utlis.GetXAttributeValue(xDoc.Root, "UserID", string.Empty);
            string pwd = Utlis.GetXAttributeValue(xDoc.Root, "Password", string.Empty);
            // The bool is formatted as True or False directly, without escaping.
            bool isShow = Utlis.GetXAttributeValue(xDoc.Root, "Show", false);
            string token = Utlis.GetXAttributeValue(xDoc.Root, "U8Token", string.Empty);
            string server = Utlis.GetXAttributeValue(xDoc.Root, "Server", string.Empty);
            // Culture defaults to zh-CN when the attribute is missing.
            string culture = Utlis.GetXAttributeValue(xDoc.Root, "Culture", "zh-CN");

            string utuExePath = Utlis.GetFilePath("UFIDA.U8.ECE.UTU.exe");
            Utlis.WriteLog("utu的路径:" + utuExePath, LogLevelEnum.Log);

            string arguments = " \"/p:{0}\" \"/u:{1}\" \"/s:{2}\" \"/show:{3}\" \"/t:{4}\" \"/culture:{5}\"";
            arguments = string.Format(arguments,
                   UTUControl.GetUTUCmdParamValue(pwd),
                    UTUControl.GetUTUCmdParamValue(userID),
                    UTUControl.GetUTUCmdParamValue(server),
                    isShow,
                    UTUControl.GetUTUCmdParamValue(token),
                    UTUControl.GetUTUCmdParamValue(culture));

            ProcessStartInfo processStartInfo = new ProcessStartInfo(utuExePath)
            {
                Arguments = arguments
            };

            Process process = new Process();
            process.StartInfo = processStartInfo;
            process.Start();
            process.Dispose();
        }

        public void ShowVoucherChatRoom(string systemID, string loginInfo, string toUsers, IVoucherInfo voucherInfo)
        {
            // A missing loginInfo is only logged; no window is opened.
            if (string.IsNullOrEmpty(loginInfo))
            {
                Utlis.WriteLog("loginInfo登录信息不能为空", LogLevelEnum.Log);
                return;
            }

            // Any parse or IPC failure below is logged and swallowed, so COM callers get no
            // exception.
            try
            {
                XDocument xDoc = XDocument.Parse(loginInfo);
                string userID = Utlis.GetXAttributeValue(xDoc.Root, "UserID", string.Empty);
                string pwd = Utlis.GetXAttributeValue(xDoc.Root, "Password", string.Empty);
                string token = Utlis.GetXAttributeValue(xDoc.Root, "U8Token", string.Empty);
                string server = Utlis.GetXAttributeValue(xDoc.Root, "Server", string.Empty);
                string culture = Utlis.GetXAttributeValue(xDoc.Root, "Culture", "zh-CN");


                List<string> toUsersList = new List<string>();
                Dictionary<string, string> userRoles = new Dictionary<string, string>();
                // toUsers is a separate XML document; each child element of its root is one
                // recipient.
                if (!string.IsNullOrEmpty(toUsers))
                {
                    xDoc = XDocument.Parse(toUsers);
                    if (xDoc.Root != null)
                    {
                        foreach (var item in xDoc.Root.Elements())
                        {
                            ParseToUsers(systemID, userRoles, item, toUsersList);
                        }
                    }
                }

                // An empty FieldName opens the voucher chat even with no recipients. Otherwise the
                // voucher is dropped and a plain chat opens only if at least one recipient was
                // parsed; with a FieldName and no recipients nothing happens.
                if (string.IsNullOrEmpty(voucherInfo.FieldName))
                {
                    _messageControler.ShowChatRoom(systemID, server, userID, pwd, token, toUsersList, userRoles, voucherInfo, culture);
                    return;
                }

                if (toUsersList.Count > 0)
                {
                    _messageControler.ShowChatRoom(systemID, server, userID, pwd, token, toUsersList, userRoles, null, culture);
                }


            }
            catch (Exception ex)
            {
                Utlis.WriteLog("UTUClientMain.ShowVoucherChatRoom", ex);
            }
        }

        /// <summary>
        /// Turns one recipient element into a user ID for systemID and records its role. Elements
        /// with empty text, or whose created ID is empty, are skipped entirely.
        /// </summary>
        private void ParseToUsers(string systemID, Dictionary<string, string> userRoles, XElement item, List<string> toUsersList)
        {
            var txt = item.Value;

            if (string.IsNullOrEmpty(txt))
            {
                return;
            }

            txt = Utlis.CreateUserID(txt, systemID);
            if (string.IsNullOrEmpty(txt))
            {
                return;
            }

            // The duplicate check ignores case, so "A" and "a" count as the same recipient.
            if (!string.IsNullOrEmpty(txt) && !toUsersList.Contains(txt, StringComparer.OrdinalIgnoreCase))
            {
                toUsersList.Add(Utlis.CreateUserID(txt, systemID));
            }

            // Roles come from the Description attribute. The default dictionary compares keys by
            // exact case, and a later element for the same key overwrites the earlier role.
            var role = Utlis.GetXAttributeValue(item, "Description", string.Empty);
            if (!string.IsNullOrEmpty(role))
            {
                if (userRoles.ContainsKey(txt))
                {
                    userRoles[txt] = role;
                }
                else
                {
                    userRoles.Add(txt, role);
                }

            }
        }

        /// <summary>
        /// Reads one XML document whose root children are matched by lowercased name: tousers,
        /// logininfo and voucherinfo. Other children are ignored, and a repeated logininfo or
        /// voucherinfo overwrites the values from the earlier one.
        /// </summary>
        public void ShowChatRoomByXML(string systemID, string vouchInfo)
        {
            Utlis.WriteLog("调用ShowChatRoomByXML", LogLevelEnum.Log);
            if (string.IsNullOrEmpty(vouchInfo))
            {
                return;
            }

            try
            {
                //--读取参数
                string userID = string.Empty;
                string token = string.Empty;
                string serverAddress = string.Empty;
                string pwd = string.Empty;
                // Same zh-CN default as the other entry points, kept when no logininfo element
                // exists.
                string culture = "zh-CN";
                XDocument xDoc = XDocument.Parse(vouchInfo);
                List<string> toUsersList = new List<string>();
                Dictionary<string, string> userRoles = new Dictionary<string, string>();
                VoucherInfo voucherInfo = null;
                if (xDoc.Root == null)
                {
                    Utlis.WriteLog("vouchInfo参数错误", LogLevelEnum.Log);
                    return;
                }

                foreach (XElement nodeNow in xDoc.Root.Elements())
                {
                    switch ((nodeNow.Name.LocalName).ToLower())
                    {
                        case "tousers"://接收消息的人
                            foreach (XElement item in nodeNow.Elements())
                            {
                                ParseToUsers(systemID, userRoles, item, toUsersList);
                            }
                            break;
                        case "logininfo":
                            userID = Utlis.GetXAttributeValue(nodeNow, "UserID", string.Empty);
                            token = Utlis.GetXAttributeValue(nodeNow, "U8Token", string.Empty);
                            serverAddress = Utlis.GetXAttributeValue(nodeNow, "Server", string.Empty);
                            pwd = Utlis.GetXAttributeValue(nodeNow, "Password", string.Empty);
                            culture = Utlis.GetXAttributeValue(nodeNow, "Culture", "zh-CN");

                            break;
                        case "voucherinfo":

                            voucherInfo = new VoucherInfo()
                            {
                                VoucherID = Utlis.GetXAttributeValue(nodeNow, "VoucherID", string.Empty),
                                VoucherCode = Utlis.GetXAttributeValue(nodeNow, "VoucherCode", string.Empty),
                                Name = Utlis.GetXAttributeValue(nodeNow, "Name", string.Empty),
                                DocType = Utlis.GetXAttributeValue(nodeNow, "DocType", string.Empty),
                                FieldName = Utlis.GetXAttributeValue(nodeNow, "FieldName", string.Empty),
                                CmdLine = Utlis.GetXAttributeValue(nodeNow, "CmdLine", string.Empty)
                            };
                            // Summary is stored as the element's full XML markup including its
                            // tag, while Content below keeps only the text value. A failure in
                            // either is logged without dropping the voucher.
                            try
                            {
                                var summaryElement = nodeNow.Element(XName.Get("Summary"));
                                if (summaryElement != null)
                                {
                                    voucherInfo.SummaryInfo = summaryElement.ToString();
                                }
                            }
                            catch(Exception ex)
                            {
                                Utlis.WriteLog("解析摘要信息出错", ex);
                            }

                            try
                            {
                                var voucherContentElement = nodeNow.Element(XName.Get("Content"));
                                if (voucherContentElement != null)
                                {
                                    voucherInfo.Content = voucherContentElement.Value;
                                }
                            }
                            catch (Exception ex)
                            {
                                Utlis.WriteLog("解析单据内容信息出错", ex);
                            }
                            
                            break;
                    }
                }
                Utlis.WriteLog("参数解析完成", LogLevelEnum.Log);
                // Unlike ShowVoucherChatRoom, the voucher may be missing here; it then falls
                // through to the recipient check, like a voucher that has a FieldName.
                if (voucherInfo != null && string.IsNullOrEmpty(voucherInfo.FieldName))
                {
                    _messageControler.ShowChatRoom(systemID, serverAddress, userID, pwd, token, toUsersList, userRoles, voucherInfo, culture);
                    return;
                }

                if (toUsersList.Count > 0)
                {
                    _messageControler.ShowChatRoom(systemID, serverAddress, userID, pwd, token, toUsersList, userRoles, null, culture);
                }
            }
            catch (Exception ex)
            {
                Utlis.WriteLog("UTUClientMain.ShowChatRoomByXML", ex);
            }
        }

        /// <summary>
        /// Escapes a token for use inside an XML attribute. &amp; is replaced first so the entities
        /// added by later replacements are not escaped again; for example a&lt;b&amp;"c" becomes
        /// a&amp;lt;b&amp;amp;&amp;quot;c&amp;quot;.
        /// </summary>
        public string ConvertU8Token(string u8Token)
        {
            if (string.IsNullOrEmpty(u8Token))
            {
                return string.Empty;
            }

            return u8Token.Replace("&", "&amp;").Replace("\"", "&quot;").Replace(">", "&gt;").Replace("<","&lt;");
        }

        #endregion
    }
}
