// 透明覆盖窗口（WinForms，纯代码）：板洞线拾取第三点时，预览洞口矩形及对角叉线
using System.Drawing;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PlugIn_Rev.PlugInWindows
{
    public class FloorholeTransparentForm : OverlayForm
    {
        public XYZ revitpoint1;
        public System.Drawing.Point screenpoint1;//第二点的屏幕坐标

        public FloorholeTransparentForm(UIView uiview, XYZ p0, XYZ p1) : base(uiview)
        {
            revitpoint0 = p0;
            revitpoint1 = p1;
        }
        //以点1、点2为一边，对边过光标，画矩形和两条对角线
        protected override void Draw(Graphics g, System.Drawing.Point p0, System.Drawing.Point cursor)
        {
            System.Drawing.Point p1 = PointToClient(screenpoint1);
            double nx = -(p1.Y - p0.Y), ny = p1.X - p0.X;//边的法向
            double nn = nx * nx + ny * ny;
            if (nn == 0)
                return;
            double t = ((cursor.X - p0.X) * nx + (cursor.Y - p0.Y) * ny) / nn;
            System.Drawing.Point p2 = new System.Drawing.Point(p1.X + (int)(nx * t), p1.Y + (int)(ny * t));
            System.Drawing.Point p3 = new System.Drawing.Point(p0.X + (int)(nx * t), p0.Y + (int)(ny * t));
            g.DrawPolygon(pen, new[] { p0, p1, p2, p3 });
            g.DrawLine(pen, p0, p2);
            g.DrawLine(pen, p1, p3);
        }
    }
}
