// Revit API 的替身（stand-in）：在 Revit 之外运行 PlugIn_Rev 用。本文件：几何（点、曲线、棱柱实体、包围盒等）。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ() { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public XYZ Normalize() { double l = GetLength(); return l == 0 ? this : this / l; }
        public bool IsAlmostEqualTo(XYZ p)
        {
            return Math.Abs(X - p.X) <= 1e-9 && Math.Abs(Y - p.Y) <= 1e-9 && Math.Abs(Z - p.Z) <= 1e-9;
        }
        public double DistanceTo(XYZ p) { return (this - p).GetLength(); }
        internal double GetLength() { return Math.Sqrt(DotProduct(this)); }
        internal double DotProduct(XYZ v) { return X * v.X + Y * v.Y + Z * v.Z; }
        internal XYZ CrossProduct(XYZ v) { return new XYZ(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X); }

        public static XYZ operator +(XYZ a, XYZ b) { return new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static XYZ operator -(XYZ a, XYZ b) { return new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static XYZ operator -(XYZ a) { return new XYZ(-a.X, -a.Y, -a.Z); }
        public static XYZ operator *(XYZ a, double k) { return new XYZ(a.X * k, a.Y * k, a.Z * k); }
        public static XYZ operator *(double k, XYZ a) { return a * k; }
        public static XYZ operator /(XYZ a, double k) { return new XYZ(a.X / k, a.Y / k, a.Z / k); }
    }

    public class UV
    {
        public UV() { }
        public UV(double u, double v) { U = u; V = v; }
        public double U { get; }
        public double V { get; }
        public double DistanceTo(UV p) { return Math.Sqrt((U - p.U) * (U - p.U) + (V - p.V) * (V - p.V)); }
    }

    // 替身的几何都已在模型坐标中，变换总是恒等变换
    public class Transform { internal Transform() { } }

    public class Options
    {
        public bool ComputeReferences { get; set; }
        public bool IncludeNonVisibleObjects { get; set; }
        public View View { get; set; }
    }

    public enum Visibility { Invisible, Visible }

    public abstract class GeometryObject
    {
        public Visibility Visibility { get; internal set; } = Visibility.Visible;
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        readonly List<GeometryObject> objects;
        internal GeometryElement(IEnumerable<GeometryObject> objects) { this.objects = objects.ToList(); }
        public IEnumerator<GeometryObject> GetEnumerator() { return objects.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public GeometryElement GetTransformed(Transform transform)
        {
            if (transform == null) throw new ArgumentNullException("transform");
            return new GeometryElement(objects);
        }
    }

    public class GeometryInstance : GeometryObject
    {
        readonly GeometryElement geometry;
        internal GeometryInstance(GeometryElement geometry) { this.geometry = geometry; }
        public Transform Transform { get; } = new Transform();
        public GeometryElement GetInstanceGeometry() { return geometry; }
    }

    // 曲线：以折线点表示（直线两点）
    public abstract class Curve : GeometryObject
    {
        readonly List<XYZ> points;
        internal Curve(IEnumerable<XYZ> points) { this.points = points.ToList(); }
        public XYZ GetEndPoint(int index) { return index == 0 ? points[0] : points[points.Count - 1]; }
        public IList<XYZ> Tessellate() { return points.ToList(); }
        public Reference Reference { get; internal set; }
        public double Length
        {
            get { double l = 0; for (int i = 1; i < points.Count; i++) l += points[i].DistanceTo(points[i - 1]); return l; }
        }
    }

    public class Line : Curve
    {
        Line(XYZ p0, XYZ p1) : base(new[] { p0, p1 }) { }
        public static Line CreateBound(XYZ p0, XYZ p1) { return new Line(p0, p1); }
        public XYZ Direction { get { return (GetEndPoint(1) - GetEndPoint(0)).Normalize(); } }
    }

    public class Arc : Curve
    {
        internal Arc(IEnumerable<XYZ> points) : base(points) { }
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        readonly List<Curve> curves = new List<Curve>();
        public void Append(Curve curve) { curves.Add(curve); }
        public IEnumerator<Curve> GetEnumerator() { return curves.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Edge : GeometryObject
    {
        readonly Line line;
        internal Edge(XYZ p0, XYZ p1, ElementId owner)
        {
            if (owner != null) Reference = new Reference(owner, this);
            line = Line.CreateBound(p0, p1);
            line.Reference = Reference;
        }
        public Reference Reference { get; }
        public Curve AsCurve() { return line; }
    }

    public class EdgeArray : IEnumerable
    {
        readonly List<Edge> edges;
        internal EdgeArray(IEnumerable<Edge> edges) { this.edges = edges.ToList(); }
        public int Size { get { return edges.Count; } }
        public IEnumerator GetEnumerator() { return edges.GetEnumerator(); }
    }

    public class EdgeArrayArray
    {
        readonly List<EdgeArray> loops;
        internal EdgeArrayArray(IEnumerable<EdgeArray> loops) { this.loops = loops.ToList(); }
        public EdgeArray this[int index] { get { return loops[index]; } }
    }

    // 面：平面多边形，外法向；loop 为按法向逆时针的边界点，edges 与之对应
    public abstract class Face : GeometryObject
    {
        internal readonly XYZ Normal;
        readonly List<XYZ> loop;
        readonly List<Edge> edges;
        internal Face(XYZ normal, IEnumerable<XYZ> loop, IEnumerable<Edge> edges, ElementId owner)
        {
            Normal = normal; this.loop = loop.ToList(); this.edges = edges.ToList();
            if (owner != null) Reference = new Reference(owner, this);
        }
        internal Reference Reference { get; }
        public XYZ ComputeNormal(UV point) { return Normal; }
        public IList<CurveLoop> GetEdgesAsCurveLoops()
        {
            CurveLoop cl = new CurveLoop();
            for (int i = 0; i < loop.Count; i++) cl.Append(Line.CreateBound(loop[i], loop[(i + 1) % loop.Count]));
            return new List<CurveLoop> { cl };
        }
        public EdgeArrayArray EdgeLoops { get { return new EdgeArrayArray(new[] { new EdgeArray(edges) }); } }
    }

    public class PlanarFace : Face
    {
        internal PlanarFace(XYZ normal, IEnumerable<XYZ> loop, IEnumerable<Edge> edges, ElementId owner) : base(normal, loop, edges, owner) { }
        public XYZ FaceNormal { get { return Normal; } }
    }

    public class FaceArray : IEnumerable
    {
        readonly List<Face> faces;
        internal FaceArray(IEnumerable<Face> faces) { this.faces = faces.ToList(); }
        public IEnumerator GetEnumerator() { return faces.GetEnumerator(); }
    }

    // 实体：总是棱柱（平面多边形沿某方向拉伸）
    public class Solid : GeometryObject
    {
        readonly List<Face> faces = new List<Face>();
        readonly List<Edge> edges = new List<Edge>();
        Solid() { }

        public double Volume { get; private set; }
        public FaceArray Faces { get { return new FaceArray(faces); } }
        public EdgeArray Edges { get { return new EdgeArray(edges); } }
        internal IList<XYZ> Vertices { get; private set; }

        // 多边形 profile（首尾不重复）沿 direction 拉伸 distance；owner 不为 null 时边、面带引用
        internal static Solid Extrude(IList<XYZ> profile, XYZ direction, double distance, ElementId owner)
        {
            XYZ d = direction.Normalize() * distance;
            XYZ area = new XYZ();
            for (int i = 0; i < profile.Count; i++) area += profile[i].CrossProduct(profile[(i + 1) % profile.Count]) / 2;
            List<XYZ> p = profile.ToList();
            if (area.DotProduct(d) < 0) { p.Reverse(); area = -area; }   // 使轮廓绕拉伸方向逆时针
            int n = p.Count;
            List<XYZ> q = p.Select(v => v + d).ToList();
            Solid s = new Solid { Volume = Math.Abs(area.DotProduct(d)), Vertices = p.Concat(q).ToList() };
            List<Edge> bottom = new List<Edge>(), top = new List<Edge>(), side = new List<Edge>();
            for (int i = 0; i < n; i++)
            {
                bottom.Add(new Edge(p[i], p[(i + 1) % n], owner));
                top.Add(new Edge(q[i], q[(i + 1) % n], owner));
                side.Add(new Edge(p[i], q[i], owner));
            }
            s.edges.AddRange(bottom.Concat(top).Concat(side));
            XYZ up = area.Normalize();
            s.faces.Add(new PlanarFace(-up, new[] { p[0] }.Concat(Enumerable.Reverse(p.Skip(1))), Enumerable.Reverse(bottom), owner));
            s.faces.Add(new PlanarFace(up, q, top, owner));
            for (int i = 0; i < n; i++)
            {
                int j = (i + 1) % n;
                XYZ normal = (p[j] - p[i]).CrossProduct(d).Normalize();
                s.faces.Add(new PlanarFace(normal, new[] { p[i], p[j], q[j], q[i] }, new[] { bottom[i], side[j], top[i], side[i] }, owner));
            }
            return s;
        }

        internal static Solid Box(XYZ min, XYZ max, ElementId owner)
        {
            return Extrude(new[] { min, new XYZ(max.X, min.Y, min.Z), new XYZ(max.X, max.Y, min.Z), new XYZ(min.X, max.Y, min.Z) }, new XYZ(0, 0, 1), max.Z - min.Z, owner);
        }

        internal BoundingBoxXYZ Bounds()
        {
            return new BoundingBoxXYZ
            {
                Min = new XYZ(Vertices.Min(v => v.X), Vertices.Min(v => v.Y), Vertices.Min(v => v.Z)),
                Max = new XYZ(Vertices.Max(v => v.X), Vertices.Max(v => v.Y), Vertices.Max(v => v.Z)),
            };
        }

        // 分离轴检验：两个凸棱柱体积重叠时为真（仅接触不算）
        // touching 为 true 时，仅面接触也算相交（连接几何用）
        internal bool Intersects(Solid other, bool touching = false)
        {
            double tol = touching ? -1e-6 : 1e-6;
            if (Volume <= 1e-9 || other.Volume <= 1e-9) return false;
            List<XYZ> axes = faces.Concat(other.faces).Select(f => f.Normal).ToList();
            foreach (Edge a in edges)
                foreach (Edge b in other.edges)
                    axes.Add(((Line)a.AsCurve()).Direction.CrossProduct(((Line)b.AsCurve()).Direction));
            foreach (XYZ axis in axes)
            {
                if (axis.GetLength() < 1e-9) continue;
                XYZ u = axis.Normalize();
                double minA = Vertices.Min(v => v.DotProduct(u)), maxA = Vertices.Max(v => v.DotProduct(u));
                double minB = other.Vertices.Min(v => v.DotProduct(u)), maxB = other.Vertices.Max(v => v.DotProduct(u));
                if (maxA <= minB + tol || maxB <= minA + tol) return false;
            }
            return true;
        }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
    }

    public class Outline
    {
        public Outline(XYZ min, XYZ max) { MinimumPoint = min; MaximumPoint = max; }
        internal XYZ MinimumPoint { get; }
        internal XYZ MaximumPoint { get; }
    }

    public static class GeometryCreationUtilities
    {
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            return Solid.Extrude(profileLoops[0].Select(c => c.GetEndPoint(0)).ToList(), extrusionDir, extrusionDist, null);
        }
    }

    public class Rectangle
    {
        public Rectangle(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }
    }
}
