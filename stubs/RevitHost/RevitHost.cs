// Revit 的替身（stand-in）：在 Revit 之外运行 PlugIn_Rev 的一个命令，只做宿主的那一份。
// 用法：RevitHost <模型文件> <命令>。按清单 PlugIn_Rev.addin 找到命令，经 Revit API 替身打开模型，
// 以该文档为活动文档调用 Execute，打印结果与消息，再逐行打印文档中的图元。控制台就是用户一侧。
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("用法：RevitHost <模型文件> <命令>");
                return 2;
            }
            string message;
            Document doc;
            Result result = Run(args[0], args[1], out message, out doc);
            Console.WriteLine("结果：" + result + (string.IsNullOrEmpty(message) ? "" : "，" + message));
            Print(doc, Console.Out);
            return result == Result.Failed ? 1 : 0;
        }

        // 按清单找到命令（类名、全名或中文名），打开模型并运行
        public static Result Run(string modelPath, string command, out string message, out Document doc)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            XElement addIn = XDocument.Load(Path.Combine(dir, "PlugIn_Rev.addin")).Descendants("AddIn").First(a =>
                (string)a.Element("Text") == command || ((string)a.Element("FullClassName")).Split('.').Last() == command || (string)a.Element("FullClassName") == command);
            Assembly assembly = Assembly.LoadFrom(Path.Combine(dir, (string)addIn.Element("Assembly")));
            IExternalCommand cmd = (IExternalCommand)Activator.CreateInstance(assembly.GetType((string)addIn.Element("FullClassName")));
            UIApplication uiapp = new UIApplication(new Application());
            doc = uiapp.OpenAndActivateDocument(Path.GetFullPath(modelPath)).Document;
            message = "";
            return cmd.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet());
        }

        // 每个图元一行：Id、类别、类型、标高、位置与偏移（mm）、连接、视图过滤器
        public static void Print(Document doc, TextWriter w)
        {
            foreach (Element e in new FilteredElementCollector(doc))
            {
                string line = e.Id + " " + e.GetType().Name + " " + (e.Category != null ? e.Category.Name : "-") + " " + e.Name;
                Element type = doc.GetElement(e.GetTypeId());
                if (type != null && type.Name != e.Name) line += " 类型=" + type.Name;
                foreach (BuiltInParameter bip in new[] { BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM, BuiltInParameter.FAMILY_BASE_LEVEL_PARAM, BuiltInParameter.WALL_BASE_CONSTRAINT, BuiltInParameter.LEVEL_PARAM, BuiltInParameter.SCHEDULE_BASE_LEVEL_PARAM })
                {
                    Parameter p = e.get_Parameter(bip);
                    if (p != null && doc.GetElement(p.AsElementId()) != null) line += " 标高=" + doc.GetElement(p.AsElementId()).Name;
                }
                if (e is View && ((View)e).GenLevel != null) line += " 标高=" + ((View)e).GenLevel.Name;
                if (e.Location is LocationCurve)
                    line += " 位置=" + Mm(((LocationCurve)e.Location).Curve.GetEndPoint(0)) + "-" + Mm(((LocationCurve)e.Location).Curve.GetEndPoint(1));
                if (e.Location is LocationPoint)
                    line += " 位置=" + Mm(((LocationPoint)e.Location).Point);
                foreach (BuiltInParameter bip in new[] { BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION, BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION, BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM, BuiltInParameter.WALL_TOP_OFFSET })
                {
                    Parameter p = e.get_Parameter(bip);
                    if (p != null) line += " " + bip + "=" + Math.Round(p.AsDouble() * 304.8, 1);
                }
                if (e is View3D)
                {
                    BoundingBoxXYZ box = ((View3D)e).GetSectionBox();
                    line += " 剖面框=" + Mm(box.Min) + "-" + Mm(box.Max);
                }
                if (e is View)
                    foreach (ElementId id in ((View)e).GetFilters())
                        line += " 过滤器=" + doc.GetElement(id).Name;
                foreach (ElementId id in JoinGeometryUtils.GetJoinedElements(doc, e))
                    line += " 连接=" + id + (JoinGeometryUtils.IsCuttingElementInJoin(doc, e, doc.GetElement(id)) ? "(剪切)" : "(被剪切)");
                w.WriteLine(line);
            }
        }

        static string Mm(XYZ p)
        {
            return "(" + Math.Round(p.X * 304.8) + "," + Math.Round(p.Y * 304.8) + "," + Math.Round(p.Z * 304.8) + ")";
        }
    }
}
