/*
 * Implements IObjectSafety with one fixed option set, which every COM-visible class that inherits
 * it reports.
 */
using System;
using System.Runtime.InteropServices;

namespace UFIDA.U8.ECE.UTU.API
{
    [ComVisible(true)]
    public class UTUObjectSafety : IObjectSafety
    {
        /// <summary>
        /// Both INTERFACESAFE flags combined; no code shown here changes this field.
        /// </summary>
        ObjectSafetyOptions m_options = ObjectSafetyOptions.INTERFACESAFE_FOR_UNTRUSTED_CALLER 
            | ObjectSafetyOptions.INTERFACESAFE_FOR_UNTRUSTED_DATA;

        #region IObjectSafety 成员

        public long GetInterfaceSafetyOptions(ref Guid iid, out int pdwSupportedOptions, out int pdwEnabledOptions)
        {
            // The same flags are reported as both supported and enabled, whatever iid is asked
            // about, and 0 is returned.
            pdwSupportedOptions = (int)m_options;
            pdwEnabledOptions = (int)m_options;
            return 0;
        }

        public long SetInterfaceSafetyOptions(ref Guid iid, int dwOptionSetMask, int dwEnabledOptions)
        {
            // Returns 0 without storing the requested mask, so the options reported by
            // GetInterfaceSafetyOptions never change.
            return 0;
        }

        #endregion
    }
}
