// 功能提示条窗口（FunctiondataShowWithhookWindow.xaml 的交互逻辑）：低级键盘钩子收集拾取点时键入的移动距离(mm)
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace PlugIn_Rev.PlugInWindows
{
    public partial class FunctiondataShowWithhookWindow : Window
    {
        //键入的移动距离(mm)，""表示未输入
        public string moved = "";

        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);
        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);
        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        private HookProc hookProc;//留住委托，免得被回收
        private IntPtr hook = IntPtr.Zero;

        public FunctiondataShowWithhookWindow()
        {
            InitializeComponent();
        }

        //窗口显示时挂上键盘钩子（WH_KEYBOARD_LL = 13）
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            hookProc = KeyboardProc;
            hook = SetWindowsHookEx(13, hookProc, Marshal.GetHINSTANCE(typeof(FunctiondataShowWithhookWindow).Module), 0);
        }

        //关闭时卸下钩子
        private void Window_Closed(object sender, EventArgs e)
        {
            if (hook != IntPtr.Zero) UnhookWindowsHookEx(hook);
            hook = IntPtr.Zero;
        }

        //数字、小数点、负号追加到 moved，退格删去末位；按键照常传给 Revit
        private IntPtr KeyboardProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            int msg = wParam.ToInt32();
            if (nCode >= 0 && IsVisible && (msg == 0x100 || msg == 0x104))//WM_KEYDOWN、WM_SYSKEYDOWN
            {
                int vk = Marshal.ReadInt32(lParam);//KBDLLHOOKSTRUCT.vkCode
                string old = moved;
                if (vk >= 0x30 && vk <= 0x39) moved += (char)vk;//主键盘数字
                else if (vk >= 0x60 && vk <= 0x69) moved += (char)(vk - 0x30);//小键盘数字
                else if ((vk == 0xBE || vk == 0x6E) && !moved.Contains(".")) moved += ".";
                else if ((vk == 0xBD || vk == 0x6D) && moved == "") moved = "-";
                else if (vk == 0x08 && moved != "") moved = moved.Substring(0, moved.Length - 1);
                if (moved != old) ShowMoved(old);
            }
            return CallNextHookEx(hook, nCode, wParam, lParam);
        }

        //在最后一行提示后显示已键入的距离
        private void ShowMoved(string old)
        {
            int n = listBox.Items.Count - 1;
            string s = n < 0 ? null : listBox.Items[n] as string;
            if (s == null) return;
            if (old != "" && s.EndsWith(old)) s = s.Substring(0, s.Length - old.Length);
            listBox.Items[n] = s + moved;
        }
    }
}
