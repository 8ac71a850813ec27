/*
 * Declares the WCF data and service contracts shared by the API, the client process and the
 * server. These are the login token and the login result, the IUserService Login operation, and
 * VoucherInfoContract for a voucher discussion. DataContract serialization matches members by
 * name, so renaming a DataMember breaks the exchange unless both sides are rebuilt.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using UFIDA.U8.ECE.UTU.Common.Contracts;
using UFIDA.U8.ECE.UTU.Common.MessageProcess;

namespace UFIDA.U8.ECE.UTU.Common.Contracts
{
    /// <summary>
    /// 在线状态
    /// </summary>
    public enum OnlineStateEnum
    {
        /// <summary>
        /// 由系统决定
        /// </summary>
        SystemDefine
    }
}

namespace UFIDA.U8.ECE.UTU.Common.MessageProcess
{
    /// <summary>
    /// 登录令牌
    /// </summary>
    [DataContract]
    public class LoginToken
    {
        [DataMember]
        public bool IsUseTokenLogin { get; set; }

        /// <summary>
        /// SystemDefine is the only value, so a token that never sets this member still sends it.
        /// </summary>
        [DataMember]
        public OnlineStateEnum OnlineState { get; set; }

        /// <summary>
        /// This is read when IsUseTokenLogin is true. The UTUServer program rejects a token login
        /// whose U8SystemToken is empty.
        /// </summary>
        [DataMember]
        public string U8SystemToken { get; set; }

        /// <summary>
        /// 原来的用户ID，断线重连时使用
        /// </summary>
        [DataMember]
        public string OriginalUserID { get; set; }
    }
}

namespace UFIDA.U8.ECE.UTU.Common.Contracts.UserManager
{
    public enum LoginResultEnum
    {
        Success,
        /// <summary>
        /// Connection failures in UTUInitialize and rejected logins both give UnknownError, and
        /// only ErrorMsg tells them apart.
        /// </summary>
        UnknownError
    }

    /// <summary>
    /// 登录结果
    /// </summary>
    [DataContract]
    public class LoginReturnInfoContract
    {
        [DataMember]
        public LoginResultEnum LoginResult { get; set; }

        [DataMember]
        public string ErrorMsg { get; set; }
    }

    /// <summary>
    /// UTU 服务器的用户服务
    /// </summary>
    [ServiceContract]
    public interface IUserService
    {
        [OperationContract]
        LoginReturnInfoContract Login(string userID, string pwd, LoginToken loginToken);
    }
}

namespace UFIDA.U8.ECE.UTU.Common.Contracts.GroupManager
{
    /// <summary>
    /// 单据讨论的单据信息
    /// </summary>
    [DataContract]
    public class VoucherInfoContract
    {
        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Content { get; set; }

        [DataMember]
        public string DocType { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        /// <summary>
        /// ClientProcessTests expects user IDs in the form userID@systemID. The current user comes
        /// first, then u2 and u3, with the duplicate U2 dropped.
        /// </summary>
        [DataMember]
        public List<string> Users { get; set; }

        /// <summary>
        /// This is keyed by full user ID and filled from a User element's Description attribute. In
        /// the tests only u2@999 gets a role.
        /// </summary>
        [DataMember]
        public Dictionary<string, string> UserRoles { get; set; }

        [DataMember]
        public string U8LoginToken { get; set; }

        [DataMember]
        public string SummaryInfo { get; set; }

        [DataMember]
        public string CmdLine { get; set; }

        /// <summary>
        /// This holds the systemID the host passed in, "999" in the tests.
        /// </summary>
        [DataMember]
        public string SystemIdentifier { get; set; }
    }
}
