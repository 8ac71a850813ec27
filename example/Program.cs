// 宿主程序的示例：像宿主那样创建 UTUClientMain（和 VoucherInfo），调用命令行第一个参数指定的方法。
// 用法见 README。
using System;
using UFIDA.U8.ECE.UTU.Client.UTUAPI;

namespace UFIDA.U8.ECE.UTU.Example
{
    class Program
    {
        /// <summary>
        /// STAThread puts the main thread in a single-threaded apartment. UTUClientMain holds a
        /// Windows Forms control, which needs that kind of thread.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            var utu = new UTUClientMain();
            // args[0] names the method to call, and a name that matches no case does nothing.
            // Fewer arguments than a case reads throw IndexOutOfRangeException.
            switch (args[0])
            {
                case "Login":
                    utu.Login(args[1], args[2], args[3], args[4]);
                    break;
                case "LoginByXML":
                    utu.LoginByXML(args[1]);
                    break;
                case "ShowChatRoomByXML":
                    utu.ShowChatRoomByXML(args[1], args[2]);
                    break;
                case "ShowVoucherChatRoom":
                    //参数：systemID loginInfo toUsers 单据ID 单据号 单据名称 [FieldName]
                    var voucherInfo = new VoucherInfo() { VoucherID = args[4], VoucherCode = args[5], Name = args[6], FieldName = args.Length > 7 ? args[7] : null };
                    utu.ShowVoucherChatRoom(args[1], args[2], args[3], voucherInfo);
                    break;
                // ConvertU8Token is the only method here that returns a value, so its result is
                // printed.
                case "ConvertU8Token":
                    Console.WriteLine(utu.ConvertU8Token(args[1]));
                    break;
            }
        }
    }
}
