/*
 * Hidden WinForms control that carries a pending chat request to the UTU desktop process.
 * ShowChatRoom stores the request in private properties, and StartUTU either reuses a running
 * UFIDA.U8.ECE.UTU process at once or launches the exe with this control's window handle. When
 * message 1125 arrives on that handle, DefWndProc runs ShowChatForm on a background thread.
 * ShowChatForm reads the stored request, checks over IPC which user the running client has, then
 * opens a plain or voucher chat or asks to switch the user.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using UFIDA.U8.ECE.UTU.Common;
using System.Runtime.InteropServices.ComTypes;
using UFIDA.U8.ECE.UTU.Common.Contracts;
using UFIDA.U8.ECE.UTU.Common.Contracts.GroupManager;
using System.Threading;
using System.Text;
using UFIDA.U8.ECE.UTU.Common.Client;
using UFIDA.U8.ECE.UTU.API.Resource;
using WCF = UFIDA.U8.ECE.UTU.Common.UTUWCF;

namespace UFIDA.U8.ECE.UTU.Client.UTUAPI
{
    internal class UTUControl : Control
    {
        #region 定义

        /// <summary>
        /// The shown code only ever assigns ShowVoucherChatForm and None; ShowChatForm acts
        /// whenever the value is not None.
        /// </summary>
        enum OpTypeEnum
        {
            None,
            ShowChatForm,
            ShowVoucherChatForm,
            ShowVoucherChatRoom
        }

        /// <summary>
        /// 当前操作类型
        /// </summary>
        OpTypeEnum OpType { get; set; }

        List<string> TargetUserID { get; set; }

        IVoucherInfo VoucherInfo { get; set; }


        string CurrentUserID { get; set; }

        string UTUServer { get; set; }

        string U8Token { get; set; }

        string SID { get; set; }

        string Password { get; set; }

        private Dictionary<string, string> UserRoles { get; set; }

        #endregion

        #region 界面操作

        /// <summary>
        /// Set by StartUTU to the reused or newly launched process; ShowChatForm builds its IPC
        /// client from this process's Id.
        /// </summary>
        Process _currentProcess = null;

        /// <summary>
        /// 打开聊天窗口
        /// </summary>
        /// <param name="server">服务器IP</param>
        /// <param name="targetUsers">聊天对象的ID</param>
        public void ShowChatRoom(string sid, string server, string uid, string pwd, string token, List<string> targetUsers, Dictionary<string, string> userRole, IVoucherInfo voucherInfo, string culture)
        {
            // The request is marked pending before the server check, so the early return below
            // leaves OpType set.
            OpType = OpTypeEnum.ShowVoucherChatForm;
            if (string.IsNullOrEmpty(server))
            {
                Utlis.WriteLog("没有传 server ，从 Token中解析",  LogLevelEnum.Log);
                server = ClientEngineBase.GetServerByU8Token(token);
            }


            if (string.IsNullOrEmpty(server))
            {
                Utlis.WriteLog("服务器地址为空，不调用讨论接口", LogLevelEnum.Log);
                return;
            }

            if (voucherInfo != null && !string.IsNullOrEmpty(token))
            {
                // The voucher carries the caller's token only when a token was given; an existing
                // SystemToken is otherwise kept.
                voucherInfo.SystemToken = token;
            }
            
            //记录后续操作
            this.SID = sid;
            // The stored ID is built from uid and sid, and the same value goes to StartUTU and the
            // IPC user check.
            this.CurrentUserID = Utlis.CreateUserID(uid, sid);
            this.TargetUserID = targetUsers;
            this.UserRoles = userRole;
            this.VoucherInfo = voucherInfo;
            this.U8Token = token;
            this.UTUServer = server;
            this.Password = pwd;

            //优先检查是否存在
            StartUTU(sid, server, this.CurrentUserID, pwd, token, voucherInfo, culture);
        }


        /// <summary>
        /// Escapes one value for use inside a quoted argument. Each run of backslashes is doubled
        /// before a quote, and the quote gets one more backslash. A trailing run is doubled so it
        /// cannot escape the closing quote. For example a"b becomes a\"b and C:\dir\ becomes
        /// C:\dir\\; backslashes elsewhere stay as they are.
        /// </summary>
        internal static string GetUTUCmdParamValue(string paramValue)
        {
            if (string.IsNullOrEmpty(paramValue))
            {
                return string.Empty;
            }

            // 按 Windows 命令行规则转义：引号前和参数末尾的反斜杠需要成对
            StringBuilder builder = new StringBuilder(paramValue.Length + 8);
            int backslashCount = 0;
            foreach (char c in paramValue)
            {
                if (c == '\\')
                {
                    backslashCount++;
                    continue;
                }

                if (c == '"')
                {
                    // For n pending backslashes before a quote, 2n+1 are written: 2n stand for the
                    // n literal backslashes and one escapes the quote.
                    builder.Append('\\', backslashCount * 2 + 1);
                    builder.Append('"');
                }
                else
                {
                    builder.Append('\\', backslashCount);
                    builder.Append(c);
                }
                // The count resets after every non-backslash character, so only backslashes
                // directly before a quote or the end are doubled.
                backslashCount = 0;
            }

            builder.Append('\\', backslashCount * 2);
            return builder.ToString();
        }

        void StartUTU(string sid, string server, string userID, string pwd, string token, IVoucherInfo voucherInfo, string culture)
        {
            // Both thread cultures come from the caller's culture name; a name .NET does not
            // recognize throws here.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(culture);
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(culture);

            // A positive ID means a UTU process already runs in this session, and it is reused
            // instead of starting another.
            int pid = Utlis.GetCurrentSessionProcessID("UFIDA.U8.ECE.UTU", -1);
            //如果进程存在，先检查用户是否相同
            if (pid > 0)
            {
                _currentProcess = Process.GetProcessById(pid);
                try
                {
                    // With a running process the request is delivered over IPC right away instead
                    // of waiting for message 1125.
                    this.ShowChatForm();
                }
                catch (Exception ex)
                {
                    Utlis.WriteLog("打开聊天窗口出错", ex);
                    MessageBox.Show(string.Format(TextResource.InitializeUTUDiscussionComponent, String.Empty, String.Empty), "UTU");
                }
                return;
            }

            string utuExePath = Utlis.GetFilePath( "UFIDA.U8.ECE.UTU.exe");
            if (!File.Exists(utuExePath))
            {
                MessageBox.Show(TextResource.ReinstallUTU, TextResource.Tips);
                return;
            }

            Utlis.WriteLog("utu的路径:" + utuExePath, LogLevelEnum.Log);

            // Reading Handle creates this control's window if needed; its numeric value is passed
            // as /h, the window whose message 1125 is handled below.
            ProcessStartInfo processStartInfo = new ProcessStartInfo(utuExePath)
            {
                Arguments = string.Format("\"/p:{0}\" \"/h:{1}\" \"/u:{2}\" \"/s:{3}\" \"/t:{4}\" \"/culture:{5}\"",
                GetUTUCmdParamValue(pwd), GetUTUCmdParamValue(Handle.ToInt32().ToString()), GetUTUCmdParamValue(userID), GetUTUCmdParamValue(server), GetUTUCmdParamValue(token), GetUTUCmdParamValue(culture))
            };

            Process process = new Process();
            process.StartInfo = processStartInfo;

            process.Start();
            _currentProcess = process;
        }
        #endregion

        protected override void DefWndProc(ref Message m)
        {

            // Custom window message number that starts ShowChatForm.
            const int OpenMessage = 1125;

            try
            {
                if (m.Msg == OpenMessage)
                {
                    // The IPC work runs on a separate thread so the window's message loop is not
                    // held up while it runs.
                    Thread th = new Thread(() =>
                        {
                            try
                            {
                                this.ShowChatForm();
                            }
                            catch(Exception ex)
                            {
                                Utlis.WriteLog("打开聊天窗口出错", ex);
                                MessageBox.Show(string.Format(TextResource.InitializeUTUDiscussionComponent1, String.Empty, String.Empty), "UTU");
                            }

                        });
                    // As a background thread it does not keep the host process alive on exit.
                    th.IsBackground = true;
                    th.Start();
                }
            }
            catch
            {
                ;
            }

            // The base handler still runs for every message, including 1125.
            base.DefWndProc(ref m);
        }

        /// <summary>
        /// Does nothing when no request is pending. The request is cleared only after a chat opens
        /// for the same user, so a user switch leaves it pending for a later 1125 message.
        /// </summary>
        private void ShowChatForm()
        {
            Utlis.WriteLog("开始打开聊天窗口", LogLevelEnum.Log);
            if (OpType != OpTypeEnum.None)
            {
                WCF.UTUClientIPC.ClientIPCClient ipc = new WCF.UTUClientIPC.ClientIPCClient(_currentProcess.Id);
                // CheckUserID logs and rethrows, so an IPC failure reaches the caller's catch,
                // which shows the error box.
                var state = CheckUserID(CurrentUserID, ipc);
                if (state == WCF.UTUClientIPC.MainFormUserStateEnum.Same)
                {
                    if (this.VoucherInfo == null)
                    {

                        if (TargetUserID != null && TargetUserID.Count > 0)
                        {
                            Utlis.WriteLog("调用ipc.ShowChatForm", LogLevelEnum.Log);
                            // A plain chat opens only with the first target user; any further
                            // targets are ignored.
                            ipc.ShowChatForm(TargetUserID[0]);
                        }

                    }
                    else
                    {

                        // The voucher discussion's user list begins with the current user,
                        // followed by all targets.
                        var users = new List<string>(new string[] { CurrentUserID });
                        users.AddRange(TargetUserID);
                        var voucherInfoContract = new VoucherInfoContract()
                        {
                            Code = GetNotNullString(this.VoucherInfo.VoucherCode),
                            Content = GetNotNullString(this.VoucherInfo.Content),
                            DocType = GetNotNullString(this.VoucherInfo.DocType),
                            FieldName = GetNotNullString(this.VoucherInfo.FieldName),
                            ID = GetNotNullString(this.VoucherInfo.VoucherID),
                            Name = GetNotNullString(this.VoucherInfo.Name),
                            Users = users,
                            UserRoles = UserRoles,
                            U8LoginToken = U8Token,
                            SummaryInfo = GetNotNullString(this.VoucherInfo.SummaryInfo),
                            CmdLine = GetNotNullString(this.VoucherInfo.CmdLine),
                            SystemIdentifier = SID
                        };
                        Utlis.WriteLog("调用ipc.ShowVoucherChatForm", LogLevelEnum.Log);
                        ipc.ShowVoucherChatForm(voucherInfoContract);
                    }
                    // Clearing the request here makes any later 1125 message a no-op until
                    // ShowChatRoom is called again.
                    this.VoucherInfo = null;
                    OpType = OpTypeEnum.None;
                    CurrentUserID = string.Empty;

                }
                else if (state == WCF.UTUClientIPC.MainFormUserStateEnum.None
                    || MessageBox.Show(string.Format(TextResource.DifferentAccount, this.CurrentUserID), TextResource.OK, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    Utlis.WriteLog("开始切换用户", LogLevelEnum.Log);
                    // The handle is passed again so the running client can refer back to this
                    // window.
                    ipc.ChanageCurrentUser(this.CurrentUserID, this.Password, this.UTUServer, this.U8Token, (long)Handle);
                }

            }
        }



        /// <summary>
        /// Converts null to an empty string for the contract fields; other values pass through
        /// unchanged.
        /// </summary>
        private string GetNotNullString(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            return value;
        }

        WCF.UTUClientIPC.MainFormUserStateEnum CheckUserID(string userID, WCF.UTUClientIPC.ClientIPCClient ipc)
        {
            try
            {
                return ipc.CheckMainForUserState(userID);
            }
            catch (Exception ex)
            {
                Utlis.WriteLog("检查用户登录状态出错！", ex);
                throw;
            }

        }





    }
}
