/*
 * Exposes the localized interface strings. Each property passes its own name, through
 * CallerMemberName, as the key into the TextResource resources. ResourceManager then picks the
 * culture from the current thread's UI culture.
 */
using System.Resources;
using System.Runtime.CompilerServices;

namespace UFIDA.U8.ECE.UTU.API.Resource
{
    /// <summary>
    /// 界面文字，按当前线程的界面语言从 TextResource.resx 读取
    /// </summary>
    internal static class TextResource
    {
        static readonly ResourceManager _resourceManager = new ResourceManager(typeof(TextResource));

        /// <summary>
        /// The compiler fills in name with the calling property's name, so renaming a property
        /// changes the key it looks up. A key that is absent from the resources gives null.
        /// </summary>
        static string GetString([CallerMemberName] string name = null)
        {
            return _resourceManager.GetString(name);
        }

        internal static string ServerNull { get { return GetString(); } }

        /// <summary>
        /// This is the text APIClientEngineTests expects as ErrorMsg when LoginByPassword gets an
        /// empty server. Those tests compare against this property, so they pass in any UI culture.
        /// </summary>
        internal static string ServerNull1 { get { return GetString(); } }

        internal static string InitializeUTUDiscussionComponent { get { return GetString(); } }

        internal static string InitializeUTUDiscussionComponent1 { get { return GetString(); } }

        internal static string ReinstallUTU { get { return GetString(); } }

        internal static string Tips { get { return GetString(); } }

        internal static string DifferentAccount { get { return GetString(); } }

        internal static string OK { get { return GetString(); } }
    }
}
