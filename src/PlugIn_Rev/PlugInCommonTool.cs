// PlugIn_Rev 的公共工具：平面几何、标注用边、颜色组、文件夹、屏幕坐标、保存提示、选中着色等静态方法。
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PlugIn_Rev
{
    public static class PlugInCommonTool
    {
        const double eps = 1e-9;
        const double distTol = 1e-3;   // 平面内距离容差（英尺）

        #region 向量运算
        //三维点投影到XY平面
        public static XYZ LetPointForm3Dto2D(XYZ p)
        {
            return new XYZ(p.X, p.Y, 0);
        }

        //XY平面内与dir垂直的向量（dir逆时针转90°），长度为len
        public static XYZ GetVerticalDir(XYZ dir, double len)
        {
            double l = Math.Sqrt(dir.X * dir.X + dir.Y * dir.Y);
            return new XYZ(-dir.Y / l * len, dir.X / l * len, 0);
        }

        //叉乘
        public static XYZ ChaCheng(XYZ a, XYZ b)
        {
            return new XYZ(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        //点乘
        public static double DianCheng(XYZ a, XYZ b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        //两向量夹角的余弦
        public static double GetCosa(XYZ u, XYZ v)
        {
            return DianCheng(u, v) / Math.Sqrt(DianCheng(u, u) * DianCheng(v, v));
        }

        //两向量是否垂直
        public static bool IsVertical(XYZ u, XYZ v)
        {
            return Math.Abs(GetCosa(u, v)) < 1e-6;
        }

        public static bool IsNumAlmostEqual(double a, double b, double tol)
        {
            return Math.Abs(a - b) < tol;
        }
        #endregion

        #region 平面（XY）几何，忽略Z
        //(a-o)×(b-o) 的Z分量
        static double Cross(XYZ o, XYZ a, XYZ b)
        {
            return (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
        }

        //点到直线ab（无限长）的距离
        public static double GetDistanceFromPointToLine(XYZ p, XYZ a, XYZ b)
        {
            double l = Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
            if (l < eps) return Math.Sqrt((p.X - a.X) * (p.X - a.X) + (p.Y - a.Y) * (p.Y - a.Y));
            return Math.Abs(Cross(a, b, p)) / l;
        }

        //点是否在线段ab上
        public static bool Is2DPointAt2DLine(XYZ p, XYZ a, XYZ b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y, l2 = dx * dx + dy * dy;
            double t = l2 < eps ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / l2));
            double fx = a.X + t * dx - p.X, fy = a.Y + t * dy - p.Y;
            return Math.Sqrt(fx * fx + fy * fy) <= distTol;
        }

        //两直线是否在同一条平面直线上（平行且共线）
        public static bool IsTwoLineAtSame2DLine(Line l1, Line l2)
        {
            XYZ a = l1.GetEndPoint(0), b = l1.GetEndPoint(1);
            return GetDistanceFromPointToLine(l2.GetEndPoint(0), a, b) <= distTol && GetDistanceFromPointToLine(l2.GetEndPoint(1), a, b) <= distTol;
        }

        //两线段是否相交（含端点接触）
        public static bool IsSegmentCross(Line a, Line b)
        {
            XYZ p1 = a.GetEndPoint(0), p2 = a.GetEndPoint(1), q1 = b.GetEndPoint(0), q2 = b.GetEndPoint(1);
            double d1 = Cross(q1, q2, p1), d2 = Cross(q1, q2, p2), d3 = Cross(p1, p2, q1), d4 = Cross(p1, p2, q2);
            if (Math.Abs(d1) < eps && Math.Abs(d2) < eps)//共线：看是否重叠
                return Is2DPointAt2DLine(p1, q1, q2) || Is2DPointAt2DLine(p2, q1, q2) || Is2DPointAt2DLine(q1, p1, p2);
            return d1 * d2 <= 0 && d3 * d4 <= 0;
        }

        //点是否在四边形 c1c2c3c4（角点按顺序，凸）内或边上
        public static bool IsPointInQuadrilateral(XYZ p, XYZ c1, XYZ c2, XYZ c3, XYZ c4)
        {
            XYZ[] c = { c1, c2, c3, c4 };
            bool pos = false, neg = false;
            for (int i = 0; i < 4; i++)
            {
                if (Is2DPointAt2DLine(p, c[i], c[(i + 1) % 4])) return true;
                double d = Cross(c[i], c[(i + 1) % 4], p);
                if (d > 0) pos = true;
                else if (d < 0) neg = true;
            }
            return !(pos && neg);
        }

        //直线p1p2与q1q2的交点；bounded 时两者都按线段算，不相交为null；平行为null
        static UV Intersect(XYZ p1, XYZ p2, XYZ q1, XYZ q2, bool bounded)
        {
            double rx = p2.X - p1.X, ry = p2.Y - p1.Y, sx = q2.X - q1.X, sy = q2.Y - q1.Y;
            double den = rx * sy - ry * sx;
            if (Math.Abs(den) <= 1e-12 * Math.Sqrt((rx * rx + ry * ry) * (sx * sx + sy * sy))) return null;
            double t = ((q1.X - p1.X) * sy - (q1.Y - p1.Y) * sx) / den;
            double u = ((q1.X - p1.X) * ry - (q1.Y - p1.Y) * rx) / den;
            if (bounded && (t < -eps || t > 1 + eps || u < -eps || u > 1 + eps)) return null;
            return new UV(p1.X + t * rx, p1.Y + t * ry);
        }

        //两直线（无限长）的交点，平行时为null
        public static UV GetIntersectionOfTwoLines(Line a, Line b)
        {
            return Intersect(a.GetEndPoint(0), a.GetEndPoint(1), b.GetEndPoint(0), b.GetEndPoint(1), false);
        }

        //线段与曲线（直线或弧，按离散折线）的第一个交点，无交点为null
        public static UV GetIntersectionOfLineAndCurve(Line l, Curve c)
        {
            IList<XYZ> pts = c.Tessellate();
            for (int i = 0; i < pts.Count - 1; i++)
            {
                UV uv = Intersect(l.GetEndPoint(0), l.GetEndPoint(1), pts[i], pts[i + 1], true);
                if (uv != null) return uv;
            }
            return null;
        }

        //相距最远的两个点
        public static List<XYZ> GetFarestTwoPoint(List<XYZ> pts)
        {
            List<XYZ> two = new List<XYZ> { pts[0], pts[0] };
            double max = -1;
            for (int i = 0; i < pts.Count; i++)
                for (int j = i + 1; j < pts.Count; j++)
                {
                    double d = pts[i].DistanceTo(pts[j]);
                    if (d > max) { max = d; two = new List<XYZ> { pts[i], pts[j] }; }
                }
            return two;
        }
        #endregion

        #region 标注用的边
        //实体中平面内与dir平行的直线边，取左右最外侧两条：[0]左（dir左侧）、[1]右；同一位置取最高的一条；没有则为空列表
        public static List<Edge> GetLineEdgeForDim(XYZ dir, Solid s)
        {
            XYZ n = GetVerticalDir(dir, 1);
            Edge left = null, right = null;
            double lo = 0, ro = 0, lz = 0, rz = 0;
            foreach (Edge e in s.Edges)
            {
                Line l = e.AsCurve() as Line;
                if (l == null) continue;
                XYZ d = LetPointForm3Dto2D(l.GetEndPoint(1) - l.GetEndPoint(0));
                if (Math.Sqrt(d.X * d.X + d.Y * d.Y) < 1e-6 || Math.Abs(GetCosa(d, LetPointForm3Dto2D(dir))) < 0.9999) continue;
                XYZ m = (l.GetEndPoint(0) + l.GetEndPoint(1)) / 2;
                double off = DianCheng(m, n);
                if (left == null || off > lo + 1e-6 || (off > lo - 1e-6 && m.Z > lz)) { left = e; lo = off; lz = m.Z; }
                if (right == null || off < ro - 1e-6 || (off < ro + 1e-6 && m.Z > rz)) { right = e; ro = off; rz = m.Z; }
            }
            return left == null ? new List<Edge>() : new List<Edge> { left, right };
        }

        //实体顶面（没有则底面）的直线边，即构件的平面轮廓；没有则为空列表
        public static List<Edge> GetLineEdgeFromTopOrBottomFace(Solid s)
        {
            Face top = null, bottom = null;
            foreach (Face f in s.Faces)
            {
                XYZ n = f.ComputeNormal(new UV());
                if (n.Z > 0.9999) top = f;
                else if (n.Z < -0.9999) bottom = f;
            }
            List<Edge> edges = new List<Edge>();
            Face face = top ?? bottom;
            if (face == null) return edges;
            foreach (Edge e in face.EdgeLoops[0])
                if (e.AsCurve() is Line) edges.Add(e);
            return edges;
        }

        //调整标注：相邻的短分段文字会重叠，连续短分段中每隔一个把文字再往外挪一行
        public static void adjustDimension(Document doc, Dimension dim)
        {
            Line line = dim.Curve as Line;
            if (line == null || dim.NumberOfSegments < 2) return;
            double h = 2.5 / 304.8 * doc.ActiveView.Scale;//文字高（图纸上约2.5mm）
            XYZ up = GetVerticalDir(line.Direction, 1);
            bool moved = false;
            foreach (DimensionSegment seg in dim.Segments)
            {
                double v = (double)seg.Value;
                double w = Math.Round(v * 304.8).ToString().Length * 0.7 * h;//文字宽
                if (v < w && !moved)
                {
                    double side = DianCheng(seg.TextPosition - seg.Origin, up) < 0 ? -1 : 1;
                    seg.TextPosition = seg.TextPosition + up * (side * 1.2 * h);
                    moved = true;
                }
                else moved = false;
            }
        }
        #endregion

        #region 颜色
        //颜色组：[0]为背景色，[1..n]为与背景区分明显且互不相同的颜色；种类超出容量返回null
        public static List<Color> GetColorGroup(int n, Color background)
        {
            List<Color> group = new List<Color> { background };
            double[] sat = { 1.0, 0.55, 1.0, 0.6 };
            double[] val = { 1.0, 1.0, 0.6, 0.8 };
            for (int k = 0; k < 4 && group.Count <= n; k++)
                for (int h = 0; h < 12 && group.Count <= n; h++)
                {
                    Color c = FromHsv((h * 30 + k * 15) % 360, sat[k], val[k]);
                    if (Math.Abs(c.Red - background.Red) + Math.Abs(c.Green - background.Green) + Math.Abs(c.Blue - background.Blue) < 120) continue;//与背景太近
                    group.Add(c);
                }
            return group.Count > n ? group : null;
        }

        static Color FromHsv(double h, double s, double v)
        {
            double c = v * s, x = c * (1 - Math.Abs(h / 60 % 2 - 1)), m = v - c;
            double r = 0, g = 0, b = 0;
            if (h < 60) { r = c; g = x; }
            else if (h < 120) { r = x; g = c; }
            else if (h < 180) { g = c; b = x; }
            else if (h < 240) { g = x; b = c; }
            else if (h < 300) { r = x; b = c; }
            else { r = c; b = x; }
            return new Color((byte)Math.Round((r + m) * 255), (byte)Math.Round((g + m) * 255), (byte)Math.Round((b + m) * 255));
        }

        //选中着色：把选中的构件在当前视图中改成选中色，原来的颜色记下以便恢复
        //hideIds 与四个颜色列表一一对应（投影线、表面填充、截面线、截面填充的原颜色）；showIds 为正显示选中色的构件
        public static void ChangeElementColorAsSelection(Document doc, List<Element> elems, ref List<ElementId> hideIds, ref List<ElementId> showIds,
            ref List<Color> hideColor, ref List<Color> hideBackColor, ref List<Color> titleColor, ref List<Color> titleBackColor)
        {
            View view = doc.ActiveView;
            Color sel = new Color(0, 120, 215);
            foreach (Element e in elems)
            {
                if (showIds.Contains(e.Id)) continue;
                OverrideGraphicSettings ogs = view.GetElementOverrides(e.Id);
                hideIds.Add(e.Id);
                hideColor.Add(ogs.ProjectionLineColor);
                hideBackColor.Add(ogs.SurfaceForegroundPatternColor);
                titleColor.Add(ogs.CutLineColor);
                titleBackColor.Add(ogs.CutForegroundPatternColor);
                ogs.SetProjectionLineColor(sel);
                ogs.SetSurfaceForegroundPatternColor(sel);
                ogs.SetCutLineColor(sel);
                ogs.SetCutForegroundPatternColor(sel);
                view.SetElementOverrides(e.Id, ogs);
                showIds.Add(e.Id);
            }
        }

        //取消选中着色：恢复记下的原颜色
        public static void ChangeElementColorOutofSelection(Document doc, List<Element> elems, List<ElementId> hideIds, List<ElementId> showIds,
            List<Color> hideColor, List<Color> hideBackColor, List<Color> titleColor, List<Color> titleBackColor)
        {
            View view = doc.ActiveView;
            foreach (Element e in elems)
            {
                int i = hideIds.IndexOf(e.Id);
                if (i < 0 || !showIds.Remove(e.Id)) continue;
                OverrideGraphicSettings ogs = view.GetElementOverrides(e.Id);
                ogs.SetProjectionLineColor(hideColor[i]);
                ogs.SetSurfaceForegroundPatternColor(hideBackColor[i]);
                ogs.SetCutLineColor(titleColor[i]);
                ogs.SetCutForegroundPatternColor(titleBackColor[i]);
                view.SetElementOverrides(e.Id, ogs);
            }
        }
        #endregion

        #region 其他
        //创建文件夹（已有则不动）
        public static void CreateFolder(string folder)
        {
            if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
        }

        //模型点→屏幕像素点：在视图窗口矩形与缩放角点（[0]左下、[1]右上）之间线性对应
        public static System.Drawing.Point RevitPointToScreenPoint(XYZ p, Rectangle rect, XYZ corner0, XYZ corner1)
        {
            double x = rect.Left + (p.X - corner0.X) / (corner1.X - corner0.X) * (rect.Right - rect.Left);
            double y = rect.Bottom - (p.Y - corner0.Y) / (corner1.Y - corner0.Y) * (rect.Bottom - rect.Top);
            return new System.Drawing.Point((int)Math.Round(x), (int)Math.Round(y));
        }

        //执行命令前检查：模型从未保存过则提示先保存，返回false
        public static bool TipForSaveAs(Document doc, UIApplication app)
        {
            if (string.IsNullOrEmpty(doc.PathName))
            {
                TaskDialog.Show("提示", "当前模型尚未保存，请先保存模型后再执行此操作。");
                return false;
            }
            return true;
        }

        //按标高高程排序的全部标高
        public static List<Level> GetSortedLevel(Document doc)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.Elevation).ToList();
        }

        //从梁类型名或标注文字中取截面尺寸，如 "KL1 300x600"、"矩形梁-300x600mm" → "300x600"；取不到则原样返回
        public static string GetBeamSizeFromSymbolname(string name)
        {
            Match m = Regex.Match(name.Replace("*", "x").Replace("X", "x").Replace("×", "x"), @"(\d+)\s*x\s*(\d+)");
            return m.Success ? m.Groups[1].Value + "x" + m.Groups[2].Value : name;
        }
        #endregion
    }
}
