// UTU 聊天服务器的替身（stand-in）：这些机器上没有真正的 UTU 服务器（登录服务）。
// 只在本机地址（默认回环地址，可由第一个参数指定）上提供用户服务的 Login；不保存任何账号，
// 按收到的内容回答：有用户ID，并且有密码，或按令牌登录时有 U8 令牌，即登录成功；每次登录写进日志。
using System;
using System.Net;
using System.ServiceModel;
using System.Threading;
using UFIDA.U8.ECE.UTU.Common;
using UFIDA.U8.ECE.UTU.Common.Client;
using UFIDA.U8.ECE.UTU.Common.Contracts.UserManager;
using UFIDA.U8.ECE.UTU.Common.MessageProcess;

namespace UFIDA.U8.ECE.UTU.Server
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    class Program : IUserService
    {
        static void Main(string[] args)
        {
            string server = args.Length > 0 ? args[0] : IPAddress.Loopback.ToString();
            string address = string.Format(UTUCommonConfig.UserServiceAddress, ClientEngineBase.GetUTUServerIPInfo(server));

            var host = new ServiceHost(new Program());
            host.AddServiceEndpoint(typeof(IUserService), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            Utlis.WriteLog("UTU服务器替身已提供服务：" + address, LogLevelEnum.Log);
            Thread.Sleep(Timeout.Infinite);
        }

        #region IUserService 成员

        public LoginReturnInfoContract Login(string userID, string pwd, LoginToken loginToken)
        {
            string error = string.Empty;
            if (string.IsNullOrEmpty(userID))
            {
                error = "用户ID为空";
            }
            else if (loginToken != null && loginToken.IsUseTokenLogin)
            {
                if (string.IsNullOrEmpty(loginToken.U8SystemToken))
                {
                    error = "U8令牌为空";
                }
            }
            else if (string.IsNullOrEmpty(pwd))
            {
                error = "密码为空";
            }

            var result = new LoginReturnInfoContract()
            {
                LoginResult = error.Length == 0 ? LoginResultEnum.Success : LoginResultEnum.UnknownError,
                ErrorMsg = error
            };
            Utlis.WriteLog(string.Format("UTU服务器替身登录：{0} {1} {2}", userID, result.LoginResult, error), LogLevelEnum.Log);
            return result;
        }

        #endregion
    }
}
