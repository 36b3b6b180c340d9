// 透明覆盖窗口（WinForms，纯代码）：拾取第二点时，从第一点到光标画虚线
using System.Drawing;
using System.Drawing.Drawing2D;
using Autodesk.Revit.UI;

namespace PlugIn_Rev.PlugInWindows
{
    public class DashTransparentForm : OverlayForm
    {
        public DashTransparentForm(UIView uiview) : base(uiview)
        {
            pen.DashStyle = DashStyle.Dash;
        }
        protected override void Draw(Graphics g, Point p0, Point cursor)
        {
            g.DrawLine(pen, p0, cursor);
        }
    }
}
