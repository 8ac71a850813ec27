/*
 * Logs a user into the UTU server, either with a U8 system token (Login) or with a password
 * (LoginByPassword), on top of the shared client engine base. Both paths resolve the server
 * address and return an UnknownError result if it is empty. They then store a login token that
 * keeps the caller's original ID and replace the ID with a freshly generated session ID before
 * calling UTUInitialize. The token is saved with SetLoginToken before the ID is rewritten, so
 * OriginalUserID keeps the ID exactly as the caller passed it.
 */
using System;
using System.Runtime.InteropServices;
using UFIDA.U8.ECE.UTU.Common.Client;
using UFIDA.U8.ECE.UTU.Common;
using UFIDA.U8.ECE.UTU.Common.MessageProcess;
using UFIDA.U8.ECE.UTU.Common.Contracts;
using UFIDA.U8.ECE.UTU.Common.Contracts.UserManager;
using UFIDA.U8.ECE.UTU.API.Resource;

namespace UFIDA.U8.ECE.UTU.API.Common
{
    class APIClientEngine : ClientEngineBase
    {
        /// <summary>
        /// ASCII group separator (0x1D) that GetUserID places between the prefix, the user part and
        /// the GUID.
        /// </summary>
        const char SPLIT_CHAR = '\x1D';

        public LoginReturnInfoContract Login(string userID, string u8Token, string server)
        {
            //根据U8系统的 token 来解析服务器信息
            if (string.IsNullOrEmpty(server))
            {
                // The U8 token is only used to find the server when the caller passes no server.
                server = GetServerByU8Token(u8Token);
            }

            LoginToken loginToken = new LoginToken()
            {
                IsUseTokenLogin = true,
                OnlineState = OnlineStateEnum.SystemDefine,
                U8SystemToken = u8Token
            };

            // Both a passed server and one read from the token go through GetIPAddress. An empty
            // result stops the login here, before any token is stored.
            server = GetIPAddress(server);
            if (string.IsNullOrEmpty(server))
            {
                return new LoginReturnInfoContract() { LoginResult = LoginResultEnum.UnknownError, ErrorMsg = TextResource.ServerNull };
            }

            //保留原来的ID,断线重连后继续用这个ID登录UU
            loginToken.OriginalUserID = userID;
            SetLoginToken(loginToken);
            // Only Item1 of the parsed ID feeds the generated login ID; the untouched original is
            // already kept in loginToken.
            var uid = Utlis.GetUserIDInfo(userID);
            userID = GetUserID(uid.Item1);
            ClientEngineBase.GetUTUServerIPInfo(server);
            return this.UTUInitialize(userID, string.Empty, server, null);
        }

        internal LoginReturnInfoContract LoginByPassword(string userID, string pwd, string server)
        {
            // Password login never falls back to the token, so an empty server fails at once with
            // ServerNull1.
            LoginToken loginToken = new LoginToken() { IsUseTokenLogin = false, OnlineState = OnlineStateEnum.SystemDefine };

            server = GetIPAddress(server);
            if (string.IsNullOrEmpty(server))
            {
                return new LoginReturnInfoContract() { LoginResult = LoginResultEnum.UnknownError, ErrorMsg = TextResource.ServerNull1 };
            }

            //保留原来的ID,断线重连后继续用这个ID登录UU
            loginToken.OriginalUserID = userID;
            SetLoginToken(loginToken);
            var uid = Utlis.GetUserIDInfo(userID);
            userID = GetUserID(uid.Item1);
            ClientEngineBase.GetUTUServerIPInfo(server);
            return this.UTUInitialize(userID, pwd, server, null);
        }

        private string GetUserID(string userID)
        {
            // Builds prefix + 0x1D + user + 0x1D + new GUID; for user "u1" that gives
            // "<prefix>\x1Du1\x1D<guid>". A new GUID is made on every call, so two logins for the
            // same user get different IDs.
            return string.Format("{1}{0}{2}{0}{3}", SPLIT_CHAR, UTUCommonConfig.APIUserIDPrefix, userID, Guid.NewGuid().ToString());
        }
    }
}
