// 进度条窗口（WinForms，纯代码）：贴在视图底部，显示进度和提示文字
using System.Drawing;
using System.Windows.Forms;

namespace MyWindows
{
    public class TheWindows : Form
    {
        private ProgressBar progressBar = new ProgressBar();
        private Label label = new Label();

        //放在视图矩形的底部，宽同视图
        public TheWindows(Autodesk.Revit.DB.Rectangle viewRect)
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Bounds = new System.Drawing.Rectangle(viewRect.Left, viewRect.Bottom - 35, viewRect.Right - viewRect.Left, 35);
            progressBar.Dock = DockStyle.Right;
            progressBar.Width = 200;
            label.Dock = DockStyle.Fill;
            label.TextAlign = ContentAlignment.MiddleLeft;
            Controls.Add(label);
            Controls.Add(progressBar);
        }
        protected override bool ShowWithoutActivation { get { return true; } }

        //设置进度范围
        public void ProSet(int min, int max)
        {
            progressBar.Minimum = min;
            progressBar.Maximum = max;
        }
        //设置进度值；flag为true时同时更新提示文字，为false时只走进度条
        public void ProSet(int value, bool flag, string text)
        {
            progressBar.Value = value;
            if (flag)
                label.Text = text;
            Refresh();//命令执行中没有消息循环，立即重绘
        }
    }
}
