/*
 * Tests APIClientEngine logins against the UTUServer.exe process, which is started from the test
 * assembly's directory. The three cases are a token login whose server comes from the token, a
 * password login with an empty password, and one with an empty server. The test waits for the
 * server's ready line in the shared log before its first call.
 */
using System;
using System.Diagnostics;
using UFIDA.U8.ECE.UTU.API.Common;
using UFIDA.U8.ECE.UTU.API.Resource;
using UFIDA.U8.ECE.UTU.Common;
using UFIDA.U8.ECE.UTU.Common.Contracts.UserManager;
using Xunit;

namespace UFIDA.U8.ECE.UTU.Tests
{
    public class APIClientEngineTests
    {
        [Fact]
        public void Login_AgainstServerStandIn()
        {
            long mark = TestLog.Mark();
            // The random suffix means lines from earlier runs cannot match, and the mark limits
            // the search to lines written after it.
            string user = "api" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Process server = Process.Start(Utlis.GetFilePath("UTUServer.exe"));
            try
            {
                TestLog.WaitFor(mark, "UTU服务器替身已提供服务");

                //不传服务器时从令牌中读取
                var result = new APIClientEngine().Login(user, "<Token Server='localhost'/>", null);
                Assert.Equal(LoginResultEnum.Success, result.LoginResult);
                // The server must log a user ID made of APIUserIDPrefix and the generated name,
                // each followed by \x1D.
                TestLog.WaitFor(mark, "UTU服务器替身登录：" + UTUCommonConfig.APIUserIDPrefix + "\x1D" + user + "\x1D");

                result = new APIClientEngine().LoginByPassword(user, string.Empty, "localhost");
                Assert.Equal(LoginResultEnum.UnknownError, result.LoginResult);
                Assert.Equal("密码为空", result.ErrorMsg);

                result = new APIClientEngine().LoginByPassword(user, "pw", string.Empty);
                Assert.Equal(LoginResultEnum.UnknownError, result.LoginResult);
                Assert.Equal(TextResource.ServerNull1, result.ErrorMsg);
            }
            finally
            {
                // Killing the server in finally means a failed assertion does not leave it holding
                // port 9611.
                server.Kill();
            }
        }
    }
}
