/*
 * Defines the named-pipe WCF service through which the API reaches a running client process. The
 * API can ask whether that process's window has the same user, a different one or none, open a
 * chat or a voucher discussion, or switch the user. The pipe address is built from the target
 * process ID, so every client process serves its own endpoint. A caller finds the process first,
 * for example with Utlis.GetCurrentSessionProcessID, and then builds a ClientIPCClient for that
 * ID.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using UFIDA.U8.ECE.UTU.Common.Contracts.GroupManager;

namespace UFIDA.U8.ECE.UTU.Common.UTUWCF.UTUClientIPC
{
    /// <summary>
    /// UTU 主窗口的登录用户与指定用户的关系
    /// </summary>
    public enum MainFormUserStateEnum
    {
        /// <summary>
        /// 没有登录用户
        /// </summary>
        None,
        Same,
        Different
    }

    /// <summary>
    /// UTU 客户端的进程间通讯服务
    /// </summary>
    [ServiceContract]
    public interface IClientIPC
    {
        [OperationContract]
        MainFormUserStateEnum CheckMainForUserState(string userID);

        [OperationContract]
        void ShowChatForm(string userID);

        [OperationContract]
        void ShowVoucherChatForm(VoucherInfoContract voucherInfo);

        [OperationContract]
        void ChanageCurrentUser(string userID, string pwd, string server, string token, long handle);
    }

    /// <summary>
    /// 连接指定进程的 UTU 客户端
    /// </summary>
    public class ClientIPCClient : ClientBase<IClientIPC>, IClientIPC
    {
        /// <summary>
        /// 命名管道；Mono 下跨进程只支持 Streamed
        /// </summary>
        public static readonly Binding IPCBinding = new NetNamedPipeBinding() { TransferMode = TransferMode.Streamed };

        /// <summary>
        /// UTU 客户端进程提供服务的地址
        /// </summary>
        public static string GetAddress(int processID)
        {
            return "net.pipe://localhost/UTUClientIPC/" + processID;
        }

        /// <summary>
        /// Construction opens no connection. The channel opens on the first call, which fails if no
        /// process serves this address.
        /// </summary>
        public ClientIPCClient(int processID)
            : base(IPCBinding, new EndpointAddress(GetAddress(processID)))
        {
        }

        /// <summary>
        /// Each member only forwards to Channel. Once a call has faulted the channel, a new
        /// ClientIPCClient is needed.
        /// </summary>
        public MainFormUserStateEnum CheckMainForUserState(string userID)
        {
            return Channel.CheckMainForUserState(userID);
        }

        public void ShowChatForm(string userID)
        {
            Channel.ShowChatForm(userID);
        }

        public void ShowVoucherChatForm(VoucherInfoContract voucherInfo)
        {
            Channel.ShowVoucherChatForm(voucherInfo);
        }

        public void ChanageCurrentUser(string userID, string pwd, string server, string token, long handle)
        {
            Channel.ChanageCurrentUser(userID, pwd, server, token, handle);
        }
    }
}
