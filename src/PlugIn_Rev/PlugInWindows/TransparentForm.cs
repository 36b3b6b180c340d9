// 透明覆盖窗口（WinForms，纯代码）：拾取第二点时，从第一点到光标画橡皮筋线；OverlayForm为三个透明窗口共用的基类
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PlugIn_Rev.PlugInWindows
{
    public abstract class OverlayForm : Form
    {
        public XYZ revitpoint0;
        public Autodesk.Revit.DB.Rectangle rect;
        public IList<XYZ> conerpList;
        public System.Drawing.Point screenpoint0;//第一点的屏幕坐标
        protected Pen pen = new Pen(System.Drawing.Color.Red, 1);
        private Timer timer = new Timer();

        protected OverlayForm(UIView uiview)
        {
            rect = uiview.GetWindowRectangle();
            conerpList = uiview.GetZoomCorners();
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            DoubleBuffered = true;
            BackColor = System.Drawing.Color.White;
            TransparencyKey = BackColor;//白色部分透明
            timer.Interval = 20;
            timer.Tick += (s, e) => { if (Visible) Invalidate(); };//跟随光标重绘
            timer.Start();
        }
        //不抢焦点，鼠标穿透到Revit视图
        protected override bool ShowWithoutActivation { get { return true; } }
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x20 | 0x80000 | 0x8000000;//WS_EX_TRANSPARENT | WS_EX_LAYERED | WS_EX_NOACTIVATE
                return cp;
            }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Draw(e.Graphics, PointToClient(screenpoint0), PointToClient(Cursor.Position));
        }
        //p0：第一点，cursor：光标，均为窗口坐标
        protected abstract void Draw(Graphics g, System.Drawing.Point p0, System.Drawing.Point cursor);
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
                pen.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public class TransparentForm : OverlayForm
    {
        public TransparentForm(UIView uiview) : base(uiview) { }
        protected override void Draw(Graphics g, System.Drawing.Point p0, System.Drawing.Point cursor)
        {
            g.DrawLine(pen, p0, cursor);
        }
    }
}
