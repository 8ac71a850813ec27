/*
 * Base class for engines that log in to the user service over WCF net.tcp. The server can be read
 * from the Server attribute of a token's XML element and resolved to an IPv4 address.
 * GetUTUServerIPInfo then needs a literal address. A subclass must call SetLoginToken before
 * UTUInitialize if a token is to be sent along with the credentials.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Xml;
using System.Xml.Linq;
using UFIDA.U8.ECE.UTU.Common.Contracts.UserManager;
using UFIDA.U8.ECE.UTU.Common.MessageProcess;

namespace UFIDA.U8.ECE.UTU.Common.Client
{
    /// <summary>
    /// 客户端引擎：解析服务器地址并登录 UTU 服务器
    /// </summary>
    public abstract class ClientEngineBase
    {
        /// <summary>
        /// This stays null until SetLoginToken is called, and UTUInitialize sends whatever it
        /// holds, null included.
        /// </summary>
        LoginToken _loginToken;

        #region 服务器地址

        /// <summary>
        /// U8 的 token 是一个 XML 节点，Server 属性即 UTU 服务器
        /// </summary>
        public static string GetServerByU8Token(string u8Token)
        {
            if (string.IsNullOrEmpty(u8Token))
            {
                return string.Empty;
            }

            try
            {
                // For example, "<Token Server='localhost'/>" gives "localhost". A missing
                // attribute gives the empty default, and malformed XML is caught below and also
                // gives an empty string.
                return Utlis.GetXAttributeValue(XElement.Parse(u8Token), "Server", string.Empty);
            }
            catch (XmlException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 主机名或地址对应的 IPv4 地址，无法解析时为空
        /// </summary>
        public static string GetIPAddress(string server)
        {
            if (string.IsNullOrEmpty(server))
            {
                return string.Empty;
            }

            try
            {
                IPAddress address = Dns.GetHostAddresses(server).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                return address == null ? string.Empty : address.ToString();
            }
            catch (SocketException)
            {
                return string.Empty;
            }
        }

        public static IPEndPoint GetUTUServerIPInfo(string server)
        {
            // IPAddress.Parse throws FormatException for a host name, so server must already be an
            // address. The port is always UTUCommonConfig.ServerPort.
            return new IPEndPoint(IPAddress.Parse(server), UTUCommonConfig.ServerPort);
        }

        #endregion

        #region 登录

        protected void SetLoginToken(LoginToken loginToken)
        {
            _loginToken = loginToken;
        }

        protected LoginReturnInfoContract UTUInitialize(string userID, string pwd, string server, object state)
        {
            var address = new EndpointAddress(string.Format(UTUCommonConfig.UserServiceAddress, GetUTUServerIPInfo(server)));
            var factory = new ChannelFactory<IUserService>(new NetTcpBinding(SecurityMode.None), address);
            try
            {
                return factory.CreateChannel().Login(userID, pwd, _loginToken);
            }
            catch (Exception ex) when (ex is CommunicationException || ex is TimeoutException)
            {
                Utlis.WriteLog("连接UTU服务器失败", ex);
                return new LoginReturnInfoContract() { LoginResult = LoginResultEnum.UnknownError, ErrorMsg = ex.Message };
            }
            finally
            {
                // Abort runs after success too. It drops the factory and its channel without the
                // graceful close, which would throw on a faulted channel.
                factory.Abort();
            }
        }

        #endregion
    }
}
