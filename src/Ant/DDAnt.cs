/*
 * Declares static entry points into the native lanreto library for the server address, the user
 * id, the customer service window and push notifications. Each method forwards directly to the
 * native export named in its attribute, with no managed logic in between.
 */
using System.Runtime.InteropServices;

namespace Lanreto.Ant
{
    public class DDAnt
    {
        public static string ANT_SERVERADDRESS_NA001 = "u1.server.example:810";

        [DllImport("lanreto", EntryPoint = "DDAnt_setServerAddress")]
        public static extern void setServerAddress(string address);

        [DllImport("lanreto", EntryPoint = "DDAnt_getUserId")]
        public static extern long getUserId();
        [DllImport("lanreto", EntryPoint = "DDAnt_openCustomerSeviceWindow")]
        public static extern void openCustomerSeviceWindow();     // 打开客服对话窗口
        [DllImport("lanreto", EntryPoint = "DDAnt_PushNotification_sendAll")]
        public static extern void sendPushNotifications();  // 是否本系统统一发送推送任务
        [DllImport("lanreto", EntryPoint = "DDAnt_PushNotification_clearAll")]
        public static extern void clearPushNotifications();  // 清除本机的所有推送
    }
}
