// 测试用：把文本模型写入临时文件夹，经 Revit API 替身打开；控制台输入代替用户的拾取
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

// 控制台与当前 UIApplication 是全局的，测试逐个运行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PlugIn_Rev.Tests
{
    public class TestModel
    {
        // 两层标高、柱类型、梁类型、墙类型、板类型与各层平面，测试再追加自己的图元行
        public const string Base = @"
level 1F 0
level 2F 3600
level 3F 7200
symbol beam 混凝土-矩形梁 KL-300x600 B=300 H=600
symbol beam 混凝土-矩形梁 L-200x400 B=200 H=400
symbol column 混凝土-矩形-柱 KZ-500x500 B=500 H=500
symbol column 混凝土-矩形-柱 KZ-600x600 B=600 H=600
walltype 剪力墙-200 200
walltype 剪力墙-300 300
floortype 楼板-120 120
floortype 楼板-150 150
viewtype 三维视图
fillpattern <实体填充> solid
textnotetype 3.5mm 3.5
plan 结构平面-2F 2F S02_结构平面 active
plan 结构平面-3F 3F S02_结构平面
";

        public UIApplication App;
        public UIDocument UIDoc;
        public Document Doc;

        // lines 接在 Base 之后（withBase 为 false 时单独成模型）
        public TestModel(string lines, bool withBase = true)
        {
            string dir = Path.Combine(Path.GetTempPath(), "PlugIn_Rev.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "模型.rvt.txt");
            File.WriteAllText(path, (withBase ? Base : "") + lines);
            App = new UIApplication(new Application());
            UIDoc = App.OpenAndActivateDocument(path);
            Doc = UIDoc.Document;
        }

        // 用户在控制台依次输入的各行（点为 "x y"，mm）；输入完即 Esc
        public static void Input(params string[] lines)
        {
            Console.SetIn(new StringReader(string.Join("\n", lines) + "\n"));
        }

        public Level Level(string name)
        {
            return new FilteredElementCollector(Doc).OfClass(typeof(Level)).Cast<Level>().First(l => l.Name == name);
        }

        public T[] All<T>() where T : Element
        {
            return new FilteredElementCollector(Doc).OfClass(typeof(T)).Cast<T>().ToArray();
        }

        public static double Mm(double feet) { return Math.Round(feet * 304.8, 3); }
    }
}
