/*
 * Unit tests that need no other process: token escaping, command-line escaping, and the
 * IObjectSafety options UTUClientMain reports.
 */
using System;
using UFIDA.U8.ECE.UTU.API;
using UFIDA.U8.ECE.UTU.Client.UTUAPI;
using Xunit;

namespace UFIDA.U8.ECE.UTU.Tests
{
    public class UTUClientMainTests
    {
        [Fact]
        public void ConvertU8Token_EscapesQuotesAndAngleBrackets()
        {
            var utu = new UTUClientMain();
            Assert.Equal("&lt;T s=&quot;1&quot;&gt;", utu.ConvertU8Token("<T s=\"1\">"));
            Assert.Equal(string.Empty, utu.ConvertU8Token(null));
        }

        /// <summary>
        /// A quote gains one backslash, and backslashes just before a quote are doubled, so a\\"b
        /// becomes a\\\\\"b. A trailing backslash is doubled too, while one inside the value is
        /// left alone: a\b\ becomes a\b\\.
        /// </summary>
        [Theory]
        [InlineData("a\"b", "a\\\"b")]
        [InlineData("a\\\\\"b", "a\\\\\\\\\\\"b")]
        [InlineData("a\\b\\", "a\\b\\\\")]
        [InlineData("", "")]
        public void GetUTUCmdParamValue_EscapesForCommandLine(string value, string expected)
        {
            Assert.Equal(expected, UTUControl.GetUTUCmdParamValue(value));
        }

        [Fact]
        public void ObjectSafety_SafeForUntrustedCallerAndData()
        {
            IObjectSafety safety = new UTUClientMain();
            Guid iid = typeof(IUTUClientMain).GUID;
            int supported, enabled;
            Assert.Equal(0, safety.GetInterfaceSafetyOptions(ref iid, out supported, out enabled));
            // 3 is INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA, that is
            // 1 | 2.
            Assert.Equal(3, supported);
            Assert.Equal(3, enabled);
        }
    }
}
