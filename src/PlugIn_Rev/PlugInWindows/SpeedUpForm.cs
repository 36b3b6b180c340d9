// 框选后的过渡窗口（WinForms，纯代码）：无边框细条，模态显示后立即自行关闭
using System;
using System.Windows.Forms;

namespace PlugIn_Rev.PlugInWindows
{
    public class SpeedUpForm : Form
    {
        public SpeedUpForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
        }
        //显示后立即关闭，否则ShowDialog一直等待
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Close();
        }
    }
}
