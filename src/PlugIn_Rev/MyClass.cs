// MyClass：简单的平面几何类（点、线、矩形、边缘构件的边线）和 Revit 主窗口句柄的包装。
using System;
using Autodesk.Revit.DB;

namespace MyClass
{
    //点（单位由调用者定；构件拉伸中为毫米）
    public class CMyPoint
    {
        public double x;
        public double y;
        public double z;

        public CMyPoint() { }

        public CMyPoint(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        //毫米坐标转为Revit点（英尺）
        public XYZ ToXYZ()
        {
            return new XYZ(x / 304.8, y / 304.8, z / 304.8);
        }
    }

    //线段
    public class CMyLine
    {
        readonly CMyPoint p0;
        readonly CMyPoint p1;

        public CMyLine(CMyPoint p0, CMyPoint p1)
        {
            this.p0 = p0;
            this.p1 = p1;
        }

        //true为起点，false为终点
        public CMyPoint GetPoint(bool start)
        {
            return start ? p0 : p1;
        }

        public double GetLineLong()
        {
            return Math.Sqrt((p1.x - p0.x) * (p1.x - p0.x) + (p1.y - p0.y) * (p1.y - p0.y) + (p1.z - p0.z) * (p1.z - p0.z));
        }
    }

    //矩形（框选范围）
    public class CMyRectangle
    {
        public CMyPoint bottomPt_L { get; set; }
        public CMyPoint topPt_L { get; set; }
        public CMyPoint bottomPt_R { get; set; }
        public CMyPoint topPt_R { get; set; }
    }

    //边线的附加信息：Str 要改的族参数名；int_Num0 平移哪条轴线（1横线、2竖线、0不移）；int_Num1 权重（0/1）；dou_num0 拉伸量（带符号）
    public class CExStr
    {
        public string Str;
        public int int_Num0;
        public int int_Num1;
        public double dou_num0;
    }

    //边缘构件详图族的一条边线
    public class MemLine : CMyLine
    {
        public CExStr exStr = new CExStr();

        public MemLine(CMyPoint p0, CMyPoint p1, string name, int axis, int weight) : base(p0, p1)
        {
            exStr.Str = name;
            exStr.int_Num0 = axis;
            exStr.int_Num1 = weight;
        }
    }

    //把窗口句柄包装成WinForms的父窗口
    public class WindowWrapper : System.Windows.Forms.IWin32Window
    {
        public WindowWrapper(IntPtr hwnd)
        {
            Handle = hwnd;
        }

        public IntPtr Handle { get; }
    }
}
