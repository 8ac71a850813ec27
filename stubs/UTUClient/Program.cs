// UTU 客户端程序的替身（stand-in）：这些机器上没有真正的 UTU 客户端，它只替 UTUClientMain、UTUControl 启动的那个程序站位。
// 接受它们拼出的命令行（/p: /u: /s: /t: /show: /culture: /h:），在 ClientIPCClient 使用的地址上提供 IPC 服务，
// 把收到的请求写进同一个日志（Utlis.WriteLog）；不画窗口，一直运行到被结束。
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using UFIDA.U8.ECE.UTU.Common;
using UFIDA.U8.ECE.UTU.Common.Contracts.GroupManager;
using UFIDA.U8.ECE.UTU.Common.UTUWCF.UTUClientIPC;

namespace UFIDA.U8.ECE.UTU
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    class Program : IClientIPC
    {
        /// <summary>
        /// 当前登录的用户，即 /u: 的值
        /// </summary>
        string _userID;

        static void Main(string[] args)
        {
            Utlis.WriteLog("UTU替身启动，参数：" + string.Join(" ", args.Select(a => "[" + a + "]")), LogLevelEnum.Log);
            string user = args.Where(a => a.StartsWith("/u:")).Select(a => a.Substring(3)).FirstOrDefault();

            string address = ClientIPCClient.GetAddress(Process.GetCurrentProcess().Id);
            //Mono 的命名管道服务每次只建一个管道实例，换实例时关闭监听，排队的连接会被重置；
            //先占住两个不等待连接的实例，让监听一直保持打开
            var keepListening = new[] { CreatePipe(address), CreatePipe(address) };

            var host = new ServiceHost(new Program() { _userID = user });
            host.AddServiceEndpoint(typeof(IClientIPC), ClientIPCClient.IPCBinding, address);
            host.Open();
            Utlis.WriteLog("UTU替身已提供IPC服务，用户：" + user, LogLevelEnum.Log);
            Thread.Sleep(Timeout.Infinite);
            GC.KeepAlive(keepListening);
        }

        static NamedPipeServerStream CreatePipe(string address)
        {
            return new NamedPipeServerStream(new Uri(address).LocalPath.Substring(1).Replace('/', '\\'), PipeDirection.InOut, 4);
        }

        #region IClientIPC 成员

        public MainFormUserStateEnum CheckMainForUserState(string userID)
        {
            if (string.IsNullOrEmpty(_userID))
            {
                return MainFormUserStateEnum.None;
            }
            return string.Equals(_userID, userID, StringComparison.OrdinalIgnoreCase) ? MainFormUserStateEnum.Same : MainFormUserStateEnum.Different;
        }

        public void ShowChatForm(string userID)
        {
            Utlis.WriteLog("UTU替身打开聊天窗口：" + userID, LogLevelEnum.Log);
        }

        public void ShowVoucherChatForm(VoucherInfoContract voucherInfo)
        {
            Utlis.WriteLog(string.Format("UTU替身打开单据讨论：系统={0} 单号={1} 名称={2} 用户={3} 角色={4}",
                voucherInfo.SystemIdentifier, voucherInfo.Code, voucherInfo.Name, string.Join(",", voucherInfo.Users),
                string.Join(",", voucherInfo.UserRoles.Select(r => r.Key + "=" + r.Value))), LogLevelEnum.Log);
        }

        public void ChanageCurrentUser(string userID, string pwd, string server, string token, long handle)
        {
            Utlis.WriteLog(string.Format("UTU替身切换用户：{0} -> {1}，服务器={2}", _userID, userID, server), LogLevelEnum.Log);
            _userID = userID;
        }

        #endregion
    }
}
