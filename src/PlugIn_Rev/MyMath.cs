// MyMath：平面几何计算（与单位无关），供边缘构件拉伸、板洞线等使用。角度一律自X轴逆时针。
using System;
using Autodesk.Revit.DB;
using MyClass;

namespace MyMath
{
    public static class MathCal
    {
        //两点距离
        public static double CalDist(CMyPoint a, CMyPoint b)
        {
            return Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
        }

        //Revit点的距离，inPlane为true时只算XY平面内的距离
        public static double CalDist(XYZ a, XYZ b, bool inPlane)
        {
            return inPlane ? Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y)) : a.DistanceTo(b);
        }

        //方位角（度，[0,360)）：从线的端点from指向另一端
        public static double GetAzimuth(CMyLine l, CMyPoint from)
        {
            CMyPoint to = CalDist(l.GetPoint(true), from) <= CalDist(l.GetPoint(false), from) ? l.GetPoint(false) : l.GetPoint(true);
            double a = Math.Atan2(to.y - from.y, to.x - from.x) * 180 / Math.PI;
            return (a + 360) % 360;
        }

        //线的角度（度，[0,180)，与线的方向无关）
        public static double GetAng(CMyLine l)
        {
            double a = GetAzimuth(l, l.GetPoint(true));
            return a >= 180 ? a - 180 : a;
        }

        //点p绕center逆时针旋转angle（弧度）
        public static CMyPoint Getpoint(CMyPoint center, CMyPoint p, double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle), dx = p.x - center.x, dy = p.y - center.y;
            return new CMyPoint(center.x + dx * c - dy * s, center.y + dx * s + dy * c, p.z);
        }

        //点是否在（与坐标轴平行的）矩形内，tol为容差
        public static bool IfIn(CMyRectangle r, CMyPoint p, double tol)
        {
            double x0 = Math.Min(r.bottomPt_L.x, r.topPt_R.x), x1 = Math.Max(r.bottomPt_L.x, r.topPt_R.x);
            double y0 = Math.Min(r.bottomPt_L.y, r.topPt_R.y), y1 = Math.Max(r.bottomPt_L.y, r.topPt_R.y);
            return p.x >= x0 - tol && p.x <= x1 + tol && p.y >= y0 - tol && p.y <= y1 + tol;
        }

        //把线平移dist得到新线（方向、长度不变，过平移后的basePt）：
        //mode 0（增长）移到线的左侧（自起点看向终点），mode 1（缩短）移到右侧
        public static CMyLine GetTheLine(CMyLine l, CMyPoint basePt, double dist, int mode)
        {
            CMyPoint p0 = l.GetPoint(true), p1 = l.GetPoint(false);
            double k = (mode == 0 ? dist : -dist) / l.GetLineLong();
            CMyPoint b = new CMyPoint(basePt.x - (p1.y - p0.y) * k, basePt.y + (p1.x - p0.x) * k, basePt.z);
            return new CMyLine(b, new CMyPoint(b.x + p1.x - p0.x, b.y + p1.y - p0.y, b.z + p1.z - p0.z));
        }

        //两直线（无限长）的交点；夹角正弦小于tol视为平行，返回null
        public static CMyPoint GetLineCross(CMyLine a, CMyLine b, double tol)
        {
            CMyPoint p = a.GetPoint(true), q = b.GetPoint(true);
            double rx = a.GetPoint(false).x - p.x, ry = a.GetPoint(false).y - p.y;
            double sx = b.GetPoint(false).x - q.x, sy = b.GetPoint(false).y - q.y;
            double den = rx * sy - ry * sx;
            if (Math.Abs(den) < tol * a.GetLineLong() * b.GetLineLong()) return null;
            double t = ((q.x - p.x) * sy - (q.y - p.y) * sx) / den;
            return new CMyPoint(p.x + t * rx, p.y + t * ry, p.z);
        }

        //线上距一端dist的点：fromStart为true从起点量，false从终点量（都朝另一端）
        public static CMyPoint GetPointOnLine(CMyLine l, bool fromStart, double dist)
        {
            CMyPoint a = l.GetPoint(fromStart), b = l.GetPoint(!fromStart);
            double k = dist / l.GetLineLong();
            return new CMyPoint(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k);
        }

        //点p到直线的垂足；线长小于tol时返回起点
        public static CMyPoint Calfoot(CMyLine l, CMyPoint p, double tol)
        {
            CMyPoint a = l.GetPoint(true), b = l.GetPoint(false);
            double len = l.GetLineLong();
            if (len < tol) return a;
            double t = ((p.x - a.x) * (b.x - a.x) + (p.y - a.y) * (b.y - a.y)) / (len * len);
            return new CMyPoint(a.x + t * (b.x - a.x), a.y + t * (b.y - a.y), a.z);
        }
    }
}
