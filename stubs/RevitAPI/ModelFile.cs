// Revit API 的替身（stand-in）：在 Revit 之外运行 PlugIn_Rev 用。本文件：Application 与文本模型文件的读取。
//
// 文本模型：一行一个图元，字段以空白分隔，# 起注释；长度单位 mm，角度单位度；名称不含空白；类型、标高、视图按名称引用（须先定义）。
//   level <名称> <标高>
//   grid <名称> <x1> <y1> <x2> <y2>
//   symbol <类别> <族名> <类型名> [参数=值 ...]
//       类别：beam column foundation detail generic columntag beamtag walltag floortag cloudtag
//       参数值为数时按 mm 读（如 B=300 H=600），否则为文字；梁、柱取 B（宽）、H（高），基础取 B、L（缺省同 B）、H（厚）；
//       detail、generic 的参数是各实例参数的初值（如 B、B1…H5，a、b、A、B、注释内容）
//   walltype <名称> [厚度]                    无厚度的（如幕墙）没有宽度参数
//   floortype <名称> <厚度>
//   beam <类型名> <参照标高> <x1> <y1> <x2> <y2> [起点偏移 终点偏移]        定位线在梁顶
//   column <类型名> <底部标高> <顶部标高> <x> <y> [底部偏移 顶部偏移]
//   foundation <类型名> <标高> <x> <y>                                    顶面在标高处
//   wall <类型名> <底部标高> <顶部标高> <x1> <y1> <x2> <y2> [底部偏移 顶部偏移]
//   floor <类型名> <标高> <x1> <y1> <x2> <y2> [偏移]                       矩形板，顶面在标高 + 偏移处
//   plan <名称> <标高> [子规程] [active]       结构平面；标为 active 的（否则第一个）是活动视图；
//       显示包围盒与 [标高 - 1500, 标高 + 1200) mm 相交的模型图元（底部偏移 -1500，剖切面 1200）与全部轴网
//   viewtype <名称>                            三维视图族类型，如 三维视图
//   fillpattern <名称> solid|drafting
//   filledregiontype <名称>
//   textnotetype <名称> <字高>
//   textnote <类型名> <视图名> <x> <y> <文字……>  文字为行的其余部分
//   detail <类型名> <视图名> <x> <y> [转角] [参数=值 ...]   点式详图项目
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public Color BackgroundColor { get { return new Color(255, 255, 255); } }
        public Document OpenDocumentFile(string filePath) { return ModelFile.Read(filePath); }
    }
}

namespace Autodesk.Revit.DB
{
    static class ModelFile
    {
        static readonly Dictionary<string, BuiltInCategory> categories = new Dictionary<string, BuiltInCategory>
        {
            { "beam", BuiltInCategory.OST_StructuralFraming }, { "column", BuiltInCategory.OST_StructuralColumns },
            { "foundation", BuiltInCategory.OST_StructuralFoundation }, { "detail", BuiltInCategory.OST_DetailComponents },
            { "generic", BuiltInCategory.OST_GenericAnnotation }, { "columntag", BuiltInCategory.OST_StructuralColumnTags },
            { "beamtag", BuiltInCategory.OST_StructuralFramingTags }, { "walltag", BuiltInCategory.OST_WallTags },
            { "floortag", BuiltInCategory.OST_FloorTags }, { "cloudtag", BuiltInCategory.OST_RevisionCloudTags },
        };

        internal static Document Read(string path)
        {
            string full = Path.GetFullPath(path);
            Document doc = new Document { PathName = full.Replace('/', '\\'), Title = Path.GetFileName(full) };
            View active = null;
            string[] lines = File.ReadAllLines(full);
            for (int n = 0; n < lines.Length; n++)
            {
                string[] f = lines[n].Split('#')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 0) continue;
                try { active = ReadLine(doc, f) ?? active; }
                catch (Exception ex) { throw new FormatException(path + " 第 " + (n + 1) + " 行有误：" + lines[n].Trim() + "（" + ex.Message + "）", ex); }
            }
            doc.ActiveView = active ?? doc.Elements.OfType<ViewPlan>().FirstOrDefault();
            return doc;
        }

        // 读一行；返回要作为活动视图的平面
        static View ReadLine(Document doc, string[] f)
        {
            switch (f[0])
            {
                case "level": doc.AddElement(new Level(f[1], Mm(f[2]))); break;
                case "grid": doc.AddElement(new Grid(f[1], Line.CreateBound(P(f, 2, 0), P(f, 4, 0)))); break;
                case "symbol":
                    {
                        BuiltInCategory c = categories[f[1]];
                        Family family = doc.Elements.OfType<Family>().FirstOrDefault(x => x.Name == f[2] && x.Category.BuiltInCategory == c)
                            ?? doc.AddElement(new Family(f[2], Category.Get(c)));
                        FamilySymbol s = new FamilySymbol(family, f[3]);
                        SetParameters(s, f, 4);
                        doc.AddElement(s);
                        break;
                    }
                case "walltype": doc.AddElement(new WallType(f[1], f.Length > 2 ? Mm(f[2]) : (double?)null)); break;
                case "floortype": doc.AddElement(new FloorType(f[1], Mm(f[2]))); break;
                case "beam":
                    {
                        Level lv = Find<Level>(doc, f[2]);
                        Line line = Line.CreateBound(P(f, 3, lv.Elevation + Opt(f, 7)), P(f, 5, lv.Elevation + Opt(f, 8)));
                        doc.AddElement(FamilyInstance.Create(Symbol(doc, f[1], BuiltInCategory.OST_StructuralFraming), new LocationCurve(line), lv));
                        break;
                    }
                case "column":
                    {
                        Level lv = Find<Level>(doc, f[2]);
                        FamilyInstance c = FamilyInstance.Create(Symbol(doc, f[1], BuiltInCategory.OST_StructuralColumns), new LocationPoint(P(f, 4, lv.Elevation + Opt(f, 6))), lv);
                        c.TopLevelId = Find<Level>(doc, f[3]).Id; c.BaseOffset = Opt(f, 6); c.TopOffset = Opt(f, 7);
                        doc.AddElement(c);
                        break;
                    }
                case "foundation":
                    {
                        Level lv = Find<Level>(doc, f[2]);
                        doc.AddElement(FamilyInstance.Create(Symbol(doc, f[1], BuiltInCategory.OST_StructuralFoundation), new LocationPoint(P(f, 3, lv.Elevation)), lv));
                        break;
                    }
                case "wall":
                    {
                        Level lb = Find<Level>(doc, f[2]);
                        double z = lb.Elevation + Opt(f, 8);
                        doc.AddElement(new Wall(Find<WallType>(doc, f[1]), Line.CreateBound(P(f, 4, z), P(f, 6, z)), lb, Find<Level>(doc, f[3]), Opt(f, 8), Opt(f, 9)));
                        break;
                    }
                case "floor":
                    {
                        double x1 = Mm(f[3]), y1 = Mm(f[4]), x2 = Mm(f[5]), y2 = Mm(f[6]);
                        XYZ[] outline = { new XYZ(x1, y1, 0), new XYZ(x2, y1, 0), new XYZ(x2, y2, 0), new XYZ(x1, y2, 0) };
                        doc.AddElement(new Floor(Find<FloorType>(doc, f[1]), Find<Level>(doc, f[2]), outline, Opt(f, 7)));
                        break;
                    }
                case "plan":
                    {
                        ViewPlan v = doc.AddElement(new ViewPlan(f[1], Find<Level>(doc, f[2]), f.Length > 3 && f[3] != "active" ? f[3] : ""));
                        if (f.Contains("active")) return v;
                        break;
                    }
                case "viewtype": doc.AddElement(new ViewFamilyType(f[1])); break;
                case "fillpattern": doc.AddElement(new FillPatternElement(f[1], f[2] == "solid", FillPatternTarget.Drafting)); break;
                case "filledregiontype": doc.AddElement(new FilledRegionType(f[1])); break;
                case "textnotetype":
                    {
                        TextNoteType t = new TextNoteType { Name = f[1] };
                        t.get_Parameter(BuiltInParameter.TEXT_SIZE).Set(Mm(f[2]));
                        doc.AddElement(t);
                        break;
                    }
                case "textnote":
                    {
                        View v = Find<View>(doc, f[2]);
                        XYZ p = P(f, 3, v.GenLevel?.Elevation ?? 0);
                        doc.AddElement(new TextNote(v.Id, p, string.Join(" ", f.Skip(5)), Find<TextNoteType>(doc, f[1]).Id));
                        break;
                    }
                case "detail":
                    {
                        View v = Find<View>(doc, f[2]);
                        FamilySymbol s = Find<FamilySymbol>(doc, f[1], x => x.Category.BuiltInCategory == BuiltInCategory.OST_DetailComponents
                            || x.Category.BuiltInCategory == BuiltInCategory.OST_GenericAnnotation);
                        LocationPoint lp = new LocationPoint(P(f, 3, v.GenLevel?.Elevation ?? 0));
                        if (f.Length > 5 && !f[5].Contains("=")) lp.Rotation = double.Parse(f[5], CultureInfo.InvariantCulture) * Math.PI / 180;
                        FamilyInstance d = new FamilyInstance { Category = s.Category, Location = lp, OwnerViewId = v.Id };
                        d.Symbol = s;
                        foreach (Parameter p in s.Parameters) d.AddParameter(p.Id, p.Definition.Name, p.Value);
                        SetParameters(d, f, 5);
                        doc.AddElement(d);
                        break;
                    }
                default: throw new FormatException("未知的行类型 " + f[0]);
            }
            return null;
        }

        static double Mm(string s) { return double.Parse(s, CultureInfo.InvariantCulture) / 304.8; }
        static double Opt(string[] f, int i) { return f.Length > i ? Mm(f[i]) : 0; }
        static XYZ P(string[] f, int i, double z) { return new XYZ(Mm(f[i]), Mm(f[i + 1]), z); }

        static T Find<T>(Document doc, string name, Func<T, bool> where = null) where T : Element
        {
            return doc.Elements.OfType<T>().FirstOrDefault(e => e.Name == name && (where == null || where(e)))
                ?? throw new KeyNotFoundException("找不到 " + typeof(T).Name + " “" + name + "”");
        }
        static FamilySymbol Symbol(Document doc, string name, BuiltInCategory c)
        {
            return Find<FamilySymbol>(doc, name, s => s.Category.BuiltInCategory == c);
        }

        // 参数=值：数按 mm 换成英尺，其余为文字；已有同名参数时改它的值
        static void SetParameters(Element e, string[] f, int from)
        {
            foreach (string kv in f.Skip(from).Where(s => s.Contains("=")))
            {
                string key = kv.Substring(0, kv.IndexOf('=')), text = kv.Substring(kv.IndexOf('=') + 1);
                double d;
                object value = double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (object)(d / 304.8) : text;
                Parameter p = e.GetParameters(key).FirstOrDefault();
                if (p == null) e.AddParameter(null, key, value);
                else if (value is string) p.Set((string)value);
                else p.Set((double)value);
            }
        }
    }
}
