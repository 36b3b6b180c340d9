// 框选（Select*ByRect_Rev，DeleteElement、SetElementType、MoveElement_2016、SetElementOffset 的路径）与按标高收集（ConcreteStatisticsWindow 的统计）
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Xunit;

namespace PlugIn_Rev.Tests
{
    public class SelectionTests
    {
        // 如命令所做：PickBox(Enclosing) 拾取框，以其 Min/Max 与标高名列表调用四个框选方法（板的三个偏移取缺省设置 0）
        static List<Element>[] PickAndSelect(TestModel m, params string[] levels)
        {
            TestModel.Input("0 8000", "10000 0");
            PickedBox box = m.UIDoc.Selection.PickBox(PickBoxStyle.Enclosing, "拖拽鼠标框选多层编辑的范围");
            List<string> names = levels.ToList();
            PlugInMethod p = new PlugInMethod();
            Selection sel = m.UIDoc.Selection;
            return new[]
            {
                p.SelectBeamByRect_Rev(m.Doc, box.Min, box.Max, names, sel),
                p.SelectColumnByRect_Rev(m.Doc, box.Min, box.Max, names, sel),
                p.SelectWallByRect_Rev(m.Doc, box.Min, box.Max, names, sel),
                p.SelectFloorByRect_Rev(m.Doc, box.Min, box.Max, names, 0, 0, 0, sel),
            };
        }

        // 各图元包围盒中心的 X（mm），用来认出选中的是哪个
        static double[] Xs(List<Element> list)
        {
            return list.Select(e => { BoundingBoxXYZ b = e.get_BoundingBox(null); return Math.Round(TestModel.Mm((b.Min.X + b.Max.X) / 2)); })
                .OrderBy(x => x).ToArray();
        }

        [Fact]
        public void SelectByRect_TakesWhatLiesInsideOnListedLevels()
        {
            // 框为 (0,0)–(10000,8000)，在 2F 视图中拾取；只列 2F
            TestModel m = new TestModel(@"
beam KL-300x600 2F 1000 1000 3000 1000
beam KL-300x600 3F 4000 1000 6000 1000
column KZ-500x500 2F 3F 2000 3000
column KZ-500x500 1F 2F 5000 3000
wall 剪力墙-200 1F 2F 1000 5000 3000 5000
wall 剪力墙-200 2F 3F 4000 5000 6000 5000
floor 楼板-120 2F 1000 6000 3000 7000
floor 楼板-120 3F 4000 6000 6000 7000
");
            List<Element>[] r = PickAndSelect(m, "2F");

            Assert.Equal(new double[] { 2000 }, Xs(r[0]));   // 梁按参照标高
            Assert.Equal(new double[] { 2000 }, Xs(r[1]));   // 柱按底部标高
            Assert.Equal(new double[] { 2000 }, Xs(r[2]));   // 墙按顶部约束：1F–2F 的墙算 2F，2F–3F 的不算
            Assert.Equal(new double[] { 2000 }, Xs(r[3]));   // 板按标高
        }

        [Fact]
        public void SelectByRect_IgnoresZOfTheBox()
        {
            // 框在 2F 视图拾取（Z 为 2F 标高），多层编辑列出 3F：3F 上（Z 高出一层）的构件照样按平面选中
            TestModel m = new TestModel(@"
beam KL-300x600 3F 1000 1000 3000 1000 500 500
column KZ-500x500 3F 3F 2000 3000 0 3000
wall 剪力墙-200 2F 3F 1000 5000 3000 5000 1000 0
floor 楼板-120 3F 1000 6000 3000 7000 800
");
            Assert.Equal(3600, TestModel.Mm(m.UIDoc.Document.ActiveView.GenLevel.Elevation));
            List<Element>[] r = PickAndSelect(m, "1F", "3F");

            foreach (List<Element> list in r)
                Assert.Equal(new double[] { 2000 }, Xs(list));
        }

        [Fact]
        public void SelectByRect_RefusesWhatCrossesTheBoxEdge()
        {
            // 每类一个在框内、一个跨出框边（柱的定位点在框内而截面跨出左边）
            TestModel m = new TestModel(@"
beam KL-300x600 2F 1000 1000 3000 1000
beam KL-300x600 2F 8000 2000 12000 2000
column KZ-500x500 2F 3F 2000 3000
column KZ-500x500 2F 3F 100 4000
wall 剪力墙-200 1F 2F 1000 5000 3000 5000
wall 剪力墙-200 1F 2F 5000 7000 5000 9000
floor 楼板-120 2F 1000 6000 3000 7000
floor 楼板-120 2F 9000 -1000 12000 7000
");
            List<Element>[] r = PickAndSelect(m, "2F");

            foreach (List<Element> list in r)
                Assert.Equal(new double[] { 2000 }, Xs(list));
        }

        // 如 ConcreteStatisticsWindow 的“确定”：逐类经 Get*CollectorByLevel_Rev 收集，累加 HOST_VOLUME_COMPUTED，换成 m³ 取三位
        static double[] Volumes(Document doc, Level lev)
        {
            PlugInMethod p = new PlugInMethod();
            FilteredElementCollector[] cols =
            {
                p.GetBeamCollectorByLevel_Rev(doc, lev), p.GetColumnCollectorByLevel_Rev(doc, lev), p.GetWallCollectorByLevel_Rev(doc, lev),
                p.GetFloorCollectorByLevel_Rev(doc, lev), p.GetFoundationCollectorByLevel_Rev(doc, lev),
            };
            return cols.Select(c => Math.Round(c.Sum(e => e.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED).AsDouble())
                / 3.2808398950131235d / 3.2808398950131235d / 3.2808398950131235d, 3)).ToArray();
        }

        [Fact]
        public void CollectorByLevel_SumsEachKindsVolumePerLevel()
        {
            TestModel m = new TestModel(@"
symbol foundation 独立基础 J-2000 B=2000 H=500
beam KL-300x600 2F 0 0 6000 0
beam L-200x400 3F 0 0 5000 0
column KZ-500x500 1F 2F 0 0
column KZ-600x600 2F 3F 0 0
wall 剪力墙-200 1F 2F 0 0 5000 0
floor 楼板-120 2F 0 0 5000 4000
foundation J-2000 1F 0 0
");
            // 顺序：梁、柱、墙、板、基础（m³）；柱按底部标高，墙按顶部约束（1F–2F 的墙计入 2F），基础按标高
            Assert.Equal(new[] { 0, 0.9, 0, 0, 2.0 }, Volumes(m.Doc, m.Level("1F")));
            Assert.Equal(new[] { 1.08, 1.296, 3.6, 2.4, 0 }, Volumes(m.Doc, m.Level("2F")));
            Assert.Equal(new[] { 0.4, 0, 0, 0, 0 }, Volumes(m.Doc, m.Level("3F")));
        }
    }
}
