namespace UFIDA.U8.ECE.UTU.Common
{
    /// <summary>
    /// 公共配置
    /// </summary>
    public static class UTUCommonConfig
    {
        /// <summary>
        /// API 用户ID的前缀
        /// </summary>
        public const string APIUserIDPrefix = "UTUAPI";

        /// <summary>
        /// UTU 服务器端口
        /// </summary>
        public const int ServerPort = 9611;

        /// <summary>
        /// 用户服务地址，{0} 为服务器的IP和端口
        /// </summary>
        public const string UserServiceAddress = "net.tcp://{0}/UserService";
    }
}
