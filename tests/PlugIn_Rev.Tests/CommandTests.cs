// 命令作为宿主运行它的方式运行（经清单、替身打开模型、Execute）
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace PlugIn_Rev.Tests
{
    public class CommandTests
    {
        static string Write(string text)
        {
            string path = Path.Combine(Path.GetTempPath(), "PlugIn_Rev.Tests", Path.GetRandomFileName() + ".txt");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void Show3DViewOfOneFloorview_MakesSectionBoxAroundThatFloor()
        {
            string message;
            Document doc;
            Result result = RevitHost.Program.Run(Write(TestModel.Base + "beam KL-300x600 2F 0 0 6000 0\n"), "Show3DViewOfOneFloorview", out message, out doc);

            Assert.Equal(Result.Succeeded, result);
            View3D view = new FilteredElementCollector(doc).OfClass(typeof(View3D)).Cast<View3D>().Single(v => v.Name == "临时视图-楼层三维");
            BoundingBoxXYZ box = view.GetSectionBox();
            // 2F 标高 3600：剖面框从标高下 12 英尺到标高上 6 英尺，平面外扩 10 英尺
            Assert.Equal(3600 - 12 * 304.8, TestModel.Mm(box.Min.Z), 3);
            Assert.Equal(3600 + 6 * 304.8, TestModel.Mm(box.Max.Z), 3);
            Assert.Equal(-3048, TestModel.Mm(box.Min.X), 3);
            Assert.Equal(6000 + 3048, TestModel.Mm(box.Max.X), 3);
            Assert.Same(view, doc.ActiveView);
        }

        [Fact]
        public void Show3DViewOfOneFloorview_FailsWithItsMessageWithoutALevelView()
        {
            string message;
            Document doc;
            StringWriter console = new StringWriter();
            System.Console.SetOut(console);
            Result result = RevitHost.Program.Run(Write("level 1F 0\n"), "Show3DViewOfOneFloorview", out message, out doc);

            Assert.Equal(Result.Failed, result);
            Assert.Contains("生成视图失败", console.ToString());
            Assert.Empty(new FilteredElementCollector(doc).OfClass(typeof(View3D)).ToElements());
        }

        [Fact]
        public void Show3DViewOfOneFloorview_WithoutA3DViewTypeSaysSoAndKeepsThePlan()
        {
            string message;
            Document doc;
            StringWriter console = new StringWriter();
            System.Console.SetOut(console);
            RevitHost.Program.Run(Write(TestModel.Base.Replace("viewtype 三维视图", "")), "Show3DViewOfOneFloorview", out message, out doc);

            Assert.Contains("生成视图失败", console.ToString());
            Assert.Equal("结构平面-2F", doc.ActiveView.Name);
            Assert.Empty(new FilteredElementCollector(doc).OfClass(typeof(View3D)).ToElements());
        }
    }
}
