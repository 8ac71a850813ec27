/*
 * Tests UTUClientMain end to end by reading what the UFIDA.U8.ECE.UTU process it launches writes
 * to the shared log. The checks cover the command line that process got, that its IPC service is
 * up, and which discussion or chat it was asked to open. In these tests the first call starts the
 * process, and a later call reaches it over IPC once the service is up. KillClient finds the
 * process by name alone, so only one may run at a time: the collection disables parallel runs and
 * every test kills the process in Dispose.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using UFIDA.U8.ECE.UTU.Client.UTUAPI;
using UFIDA.U8.ECE.UTU.Common;
using Xunit;

namespace UFIDA.U8.ECE.UTU.Tests
{
    /// <summary>
    /// DisableParallelization stops tests in this collection from running alongside any other
    /// collection.
    /// </summary>
    [CollectionDefinition("UTU client", DisableParallelization = true)]
    public class UTUClientCollection
    {
    }

    /// <summary>
    /// 宿主调用 UTUClientMain，UTU 客户端的替身收到什么（同一时间只能有一个替身进程）
    /// </summary>
    [Collection("UTU client")]
    public class ClientProcessTests : IDisposable
    {
        /// <summary>
        /// {0} takes the test's user. The current user comes first, the duplicate U2 collapses into
        /// u2, and only u2 has a role, taken from its Description.
        /// </summary>
        const string Discussion = "UTU替身打开单据讨论：系统=999 单号=PO001 名称=采购订单 用户={0}@999,u2@999,u3@999 角色=u2@999=审批人";
        const string ToUsers = "<ToUsers><User Description='审批人'>u2</User><User>U2</User><User>u3</User></ToUsers>";

        /// <summary>
        /// xUnit creates a new instance for every test, so the mark and the user are fresh each
        /// time and each test sees only its own log lines.
        /// </summary>
        readonly long _mark = TestLog.Mark();
        readonly string _user = "user" + Guid.NewGuid().ToString("N").Substring(0, 8);
        readonly UTUClientMain _utu = new UTUClientMain();

        public void Dispose()
        {
            KillClient();
        }

        static void KillClient()
        {
            // GetCurrentSessionProcessID gives -1 when no process runs. Waiting for exit stops the
            // next test from finding a process that is still exiting.
            int pid = Utlis.GetCurrentSessionProcessID("UFIDA.U8.ECE.UTU", -1);
            if (pid > 0)
            {
                Process process = Process.GetProcessById(pid);
                process.Kill();
                process.WaitForExit();
            }
        }

        string VoucherXml(string fieldName)
        {
            // An empty FieldName leads to a voucher discussion. "Price" leads to a chat with
            // u2@999 instead, as the third step of the test after the next one shows.
            return "<Root><LoginInfo UserID='" + _user + "' Server='localhost' U8Token='tok'/>" + ToUsers
                + "<VoucherInfo VoucherID='1' VoucherCode='PO001' Name='采购订单' FieldName='" + fieldName + "'><Summary/><Content>c</Content></VoucherInfo></Root>";
        }

        [Fact]
        public void Login_PassesValuesIntact()
        {
            // The quote and backslash in the password, and the quotes in the token, must each
            // arrive as one unchanged argument. That depends on the escaping tested in
            // UTUClientMainTests.
            _utu.Login(_user, "p\"w\\", "<T a=\"1\"/>", "srv");
            TestLog.WaitFor(_mark, "[/p:p\"w\\] [/u:" + _user + "] [/s:srv] [/t:<T a=\"1\"/>]");
        }

        [Fact]
        public void LoginByXML_PassesShowAndCulture_OrDefaults()
        {
            _utu.LoginByXML("<Login UserID='" + _user + "' Password='pw' Server='srv' U8Token='tok' Show='true' Culture='en-US'/>");
            // Show='true' is logged as True. The second call shows the defaults: empty strings,
            // False and zh-CN.
            TestLog.WaitFor(_mark, "[/p:pw] [/u:" + _user + "] [/s:srv] [/show:True] [/t:tok] [/culture:en-US]");
            // The process is killed here so that the second call starts a new process instead of
            // reaching the running one.
            KillClient();

            _utu.LoginByXML("<Login UserID='" + _user + "'/>");
            TestLog.WaitFor(_mark, "[/p:] [/u:" + _user + "] [/s:] [/show:False] [/t:] [/culture:zh-CN]");
        }

        [Fact]
        public void ShowChatRoomByXML_StartsClient_ThenOpensDiscussion_OrChatWithFieldName()
        {
            _utu.ShowChatRoomByXML("999", VoucherXml(""));
            // The first call only starts the process, logged in as user@999. The same call made
            // again opens the discussion.
            TestLog.WaitFor(_mark, "UTU替身已提供IPC服务，用户：" + _user + "@999");

            _utu.ShowChatRoomByXML("999", VoucherXml(""));
            TestLog.WaitFor(_mark, string.Format(Discussion, _user));

            _utu.ShowChatRoomByXML("999", VoucherXml("Price"));
            TestLog.WaitFor(_mark, "UTU替身打开聊天窗口：u2@999");
        }

        [Fact]
        public void ShowVoucherChatRoom_OpensDiscussion_EmptyLoginInfoStartsNothing()
        {
            var voucherInfo = new VoucherInfo() { VoucherID = "1", VoucherCode = "PO001", Name = "采购订单" };
            _utu.ShowVoucherChatRoom("999", "", ToUsers, voucherInfo);
            // The error is logged and, as the next line checks, no process is started.
            TestLog.WaitFor(_mark, "loginInfo登录信息不能为空");
            Assert.Equal(-1, Utlis.GetCurrentSessionProcessID("UFIDA.U8.ECE.UTU", -1));

            string loginInfo = "<Login UserID='" + _user + "' Server='localhost'/>";
            _utu.ShowVoucherChatRoom("999", loginInfo, ToUsers, voucherInfo);
            TestLog.WaitFor(_mark, "UTU替身已提供IPC服务，用户：" + _user + "@999");
            _utu.ShowVoucherChatRoom("999", loginInfo, ToUsers, voucherInfo);
            TestLog.WaitFor(_mark, string.Format(Discussion, _user));
        }

        [Fact]
        public void ReadyMessage_OpensWaitingDiscussion()
        {
            _utu.ShowChatRoomByXML("999", VoucherXml(""));
            // Reflection reads the private _messageControler field, and the test expects its
            // window handle to be passed as /h:.
            var control = (Control)typeof(UTUClientMain).GetField("_messageControler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_utu);
            TestLog.WaitFor(_mark, "[/h:" + control.Handle.ToInt32() + "] [/u:" + _user + "@999]");
            TestLog.WaitFor(_mark, "UTU替身已提供IPC服务");

            //客户端登录后向 /h: 的窗口发送 1125；Mono 下只能在本进程内送达
            var args = new object[] { Message.Create(control.Handle, 1125, IntPtr.Zero, IntPtr.Zero) };
            // Invoking WndProc through reflection delivers the message inside this process. The
            // discussion waiting since the first call must then be opened.
            typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, args);
            TestLog.WaitFor(_mark, string.Format(Discussion, _user));
        }
    }
}
