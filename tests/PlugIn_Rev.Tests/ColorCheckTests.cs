// 颜色检查：按类型、板厚、偏移在活动视图中为每一种建一个带颜色替换的过滤器，以及移除、删除这些过滤器（如 CheckByColorExecuteEvent 所调用）
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Xunit;

namespace PlugIn_Rev.Tests
{
    public class ColorCheckTests
    {
        // 如 CheckByColorExecuteEvent：在“设置-颜色过滤器”事务中调用
        static List<string> Run(TestModel m, Func<PlugInMethod, Document, Application, List<string>> check)
        {
            using (Transaction t = new Transaction(m.Doc, "设置-颜色过滤器"))
            {
                t.Start(); List<string> r = check(new PlugInMethod(), m.Doc, m.App.Application); t.Commit(); return r;
            }
        }

        // 活动视图中的过滤器名（按加入顺序）
        static string[] Names(TestModel m) { return m.Doc.ActiveView.GetFilters().Select(id => m.Doc.GetElement(id).Name).ToArray(); }

        // 该过滤器在模型中选中的图元
        static Element[] Sel(TestModel m, string name)
        {
            ParameterFilterElement f = m.All<ParameterFilterElement>().Single(x => x.Name == name);
            return m.All<Element>().Where(e => f.Selects(e)).ToArray();
        }

        // 视图中各过滤器的颜色（表面填充；投影线同色，实体填充）
        static string[] Colours(TestModel m)
        {
            View v = m.Doc.ActiveView;
            ElementId solid = m.All<FillPatternElement>().Single(p => p.GetFillPattern().IsSolidFill).Id;
            return v.GetFilters().Select(id =>
            {
                OverrideGraphicSettings o = v.GetFilterOverrides(id);
                Assert.Same(o.SurfaceForegroundPatternColor, o.ProjectionLineColor);
                Assert.Equal(solid, o.SurfaceForegroundPatternId);
                Assert.True(v.GetFilterVisibility(id));
                Color c = o.SurfaceForegroundPatternColor;
                return c.Red + "," + c.Green + "," + c.Blue;
            }).ToArray();
        }

        // 互不相同，也不用背景色（白）
        static void AssertDistinct(string[] c) { Assert.Equal(c.Length, c.Concat(new[] { "255,255,255" }).Distinct().Count() - 1); }

        [Fact]
        public void CheckFloorThicknessByColor_OneFilterPerFloorTypeInView()
        {
            TestModel m = new TestModel(@"floortype 楼板-200 200
floor 楼板-120 2F 0 0 3000 3000
floor 楼板-150 2F 3000 0 6000 3000
floor 楼板-120 2F 6000 0 9000 3000
floor 楼板-200 3F 0 0 3000 3000
");
            Floor[] f = m.All<Floor>();
            // 3F 的楼板不在活动视图（2F）中，不计
            Assert.Equal(new[] { "楼板-120", "楼板-150" }, Run(m, (p, d, a) => p.CheckFloorThicknessByColor_Rev(d, a)));
            Assert.Equal(new[] { "板厚颜色区分# -楼板-120", "板厚颜色区分# -楼板-150" }, Names(m));
            Assert.Equal(new Element[] { f[0], f[2] }, Sel(m, "板厚颜色区分# -楼板-120"));
            Assert.Equal(new Element[] { f[1] }, Sel(m, "板厚颜色区分# -楼板-150"));
            AssertDistinct(Colours(m));
        }

        [Fact]
        public void TypeChecks_BeamWallColumn_OneFilterPerTypeOfItsCategory()
        {
            TestModel m = new TestModel(@"beam KL-300x600 2F 0 0 6000 0
beam L-200x400 2F 0 3000 6000 3000
beam KL-300x600 2F 0 6000 6000 6000
wall 剪力墙-200 1F 2F 0 0 0 6000
wall 剪力墙-300 1F 2F 6000 0 6000 6000
column KZ-500x500 1F 2F 0 0
column KZ-600x600 1F 2F 6000 0
");
            FamilyInstance[] b = m.All<FamilyInstance>().Where(e => e.Category.Name == "结构框架").ToArray();
            FamilyInstance[] c = m.All<FamilyInstance>().Where(e => e.Category.Name == "结构柱").ToArray();
            Wall[] w = m.All<Wall>();
            Assert.Equal(new[] { "KL-300x600", "L-200x400" }, Run(m, (p, d, a) => p.CheckBeamTypeByColor_Rev(d, a)));
            Assert.Equal(new[] { "剪力墙-200", "剪力墙-300" }, Run(m, (p, d, a) => p.CheckWallTypeByColor_Rev(d, a)));
            Assert.Equal(new[] { "KZ-500x500", "KZ-600x600" }, Run(m, (p, d, a) => p.CheckColumnTypeByColor_Rev(d, a)));

            Assert.Equal(6, Names(m).Length);
            Assert.Equal(new Element[] { b[0], b[2] }, Sel(m, "梁类型颜色区分# -KL-300x600"));
            Assert.Equal(new Element[] { b[1] }, Sel(m, "梁类型颜色区分# -L-200x400"));
            Assert.Equal(new Element[] { w[1] }, Sel(m, "墙类型颜色区分# -剪力墙-300"));
            Assert.Equal(new Element[] { c[0] }, Sel(m, "柱类型颜色区分# -KZ-500x500"));
            // 每次检查内各种类颜色不同
            string[] colours = Colours(m);
            AssertDistinct(colours.Take(2).ToArray());
            AssertDistinct(colours.Skip(4).ToArray());
        }

        [Fact]
        public void CheckFloorOffsetByColor_OneFilterPerOffsetSortedWithinTolerance()
        {
            TestModel m = new TestModel(@"floor 楼板-120 2F 0 0 3000 3000 100
floor 楼板-150 2F 3000 0 6000 3000 -50
floor 楼板-120 2F 6000 0 9000 3000
floor 楼板-120 2F 9000 0 9900 3000 -50
");
            Floor[] f = m.All<Floor>();
            double[] offsets = Run(m, (p, d, a) => p.CheckFloorOffsetByColor_Rev(d, a)).Select(double.Parse).ToArray();
            Assert.Equal(new[] { -50.0, 0, 100 }, offsets.Select(o => Math.Round(o, 6)));
            string[] names = Names(m);
            Assert.Equal(new Element[] { f[1], f[3] }, Sel(m, names[0]));
            Assert.Equal(new Element[] { f[2] }, Sel(m, names[1]));
            Assert.Equal(new Element[] { f[0] }, Sel(m, names[2]));
            Assert.Equal(3, names.Length);
            AssertDistinct(Colours(m));
        }

        // 2F-a 的梁顶 3300；最后一根梁终点偏移 -300（斜梁）
        const string Beams = @"level 2F-a 3300
beam KL-300x600 2F 0 0 6000 0
beam L-200x400 2F-a 0 3000 6000 3000
beam KL-300x600 2F 0 6000 6000 6000
beam KL-300x600 2F 6000 0 6000 6000 0 -300
floor 楼板-120 2F 0 0 6000 6000
";

        [Fact]
        public void CheckBeamOffsetByColor_GroupsFlatBeamsByTopElevationSkipsSloped()
        {
            TestModel m = new TestModel(Beams);
            FamilyInstance[] b = m.All<FamilyInstance>();
            Assert.Equal(new[] { 3300.0, 3600 }, Run(m, (p, d, a) => p.CheckBeamOffsetByColor_Rev(d, a)).Select(s => Math.Round(double.Parse(s), 6)));
            string[] names = Names(m);
            Assert.Equal(new Element[] { b[1] }, Sel(m, names[0]));
            // 斜梁顶也在 3600，但端点偏移不为 0，不选
            Assert.Equal(new Element[] { b[0], b[2] }, Sel(m, names[1]));
            Assert.Equal(2, names.Length);
            AssertDistinct(Colours(m));
        }

        [Fact]
        public void CheckBeamAndFloorOffsetByColor_BeamAndFloorFilterPerValueSharingItsColour()
        {
            TestModel m = new TestModel(Beams);
            FamilyInstance[] b = m.All<FamilyInstance>();
            // 梁取顶部高程、板取自标高的偏移，合为一列，不排序
            Assert.Equal(new[] { 3600.0, 3300, 0 }, Run(m, (p, d, a) => p.CheckBeamAndFloorOffsetByColor_Rev(d, a)).Select(s => Math.Round(double.Parse(s), 6)));
            string[] names = Names(m);
            Assert.Equal(6, names.Length);
            Assert.Equal(new Element[] { b[0], b[2] }, Sel(m, names[0]));
            Assert.Empty(Sel(m, names[1]));     // 没有偏移 3600 的板
            Assert.Equal(new Element[] { b[1] }, Sel(m, names[2]));
            Assert.Equal(new Element[] { m.All<Floor>()[0] }, Sel(m, names[5]));
            Assert.True(names[4].StartsWith("梁偏移颜色区分# -") && names[5].StartsWith("板偏移颜色区分# -"));
            // 同一值的梁、板过滤器同色，各值之间不同
            string[] colours = Colours(m);
            for (int i = 0; i < 6; i += 2) Assert.Equal(colours[i], colours[i + 1]);
            AssertDistinct(colours.Where((c, i) => i % 2 == 0).ToArray());
        }

        [Fact]
        public void ColourChecks_MoreKindsThanColours_ShowMessageReturnEmptyMakeNoFilter()
        {
            // 49 种板类型，各在不同偏移：超出颜色组容量（48 种）
            string lines = "";
            for (int i = 0; i < 49; i++)
                lines += "floortype T" + i + " 100\nfloor T" + i + " 2F " + (i * 1000) + " 0 " + (i * 1000 + 900) + " 900 " + i + "\n";
            TestModel m = new TestModel(lines);
            StringWriter console = new StringWriter();
            Console.SetOut(console);
            Assert.Empty(Run(m, (p, d, a) => p.CheckFloorOffsetByColor_Rev(d, a)));
            Assert.Empty(Run(m, (p, d, a) => p.CheckFloorThicknessByColor_Rev(d, a)));
            Assert.Equal(2, console.ToString().Split('\n').Count(l => l.Contains("种类数量超出范围，操作失败！")));
            Assert.Empty(m.All<ParameterFilterElement>());
            Assert.Empty(m.Doc.ActiveView.GetFilters());
        }

        // 视图中另有一个名称不含“颜色区分# -”的过滤器
        static TestModel WithOtherFilter(out ParameterFilterElement other)
        {
            TestModel m = new TestModel("beam KL-300x600 2F 0 0 6000 0\nbeam L-200x400 2F 0 3000 6000 3000\n");
            other = ParameterFilterElement.Create(m.Doc, "梁截面检查 - 300x600", new List<ElementId> { new ElementId(BuiltInCategory.OST_StructuralFraming) });
            m.Doc.ActiveView.SetFilterOverrides(other.Id, new OverrideGraphicSettings().SetHalftone(true));
            Run(m, (p, d, a) => p.CheckBeamTypeByColor_Rev(d, a));
            return m;
        }

        [Fact]
        public void RemoveFilterOfColorFromView_KeepsOtherFiltersAndRerunReusesColourFilters()
        {
            ParameterFilterElement other;
            TestModel m = WithOtherFilter(out other);
            ElementId[] before = m.All<ParameterFilterElement>().Select(f => f.Id).ToArray();
            new PlugInMethod().RemoveFilterOfColorFromView_Rev(m.Doc, m.Doc.ActiveView, "颜色区分# -");
            Assert.Equal(new[] { other.Id }, m.Doc.ActiveView.GetFilters());
            Assert.True(m.Doc.ActiveView.GetFilterOverrides(other.Id).Halftone);
            Assert.Equal(3, m.All<ParameterFilterElement>().Length);   // 只从视图移除，不删除
            // 再检查：按名称用回原来的过滤器，不新建
            Run(m, (p, d, a) => p.CheckBeamTypeByColor_Rev(d, a));
            Assert.Equal(before, m.All<ParameterFilterElement>().Select(f => f.Id));
            Assert.Equal(3, m.Doc.ActiveView.GetFilters().Count);
        }

        [Fact]
        public void DeleteFilterOfColor_DeletesOnlyColourFiltersAndTakesThemOffTheView()
        {
            ParameterFilterElement other;
            TestModel m = WithOtherFilter(out other);
            Run(m, (p, d, a) => { p.DeleteFilterOfColor_Rev(d, "颜色区分# -"); return null; });
            Assert.Equal(new[] { other }, m.All<ParameterFilterElement>());
            Assert.Equal(new[] { other.Id }, m.Doc.ActiveView.GetFilters());
        }

        [Fact]
        public void CheckSquareBeamsizeByColor_ViewWithoutTextKeepsItsFilters()
        {
            TestModel m = new TestModel("beam KL-300x600 2F 0 0 6000 0\n");
            new PlugInMethod().CheckSquareBeamsizeByColor_Rev(m.Doc, m.App.Application);
            Assert.Equal(new[] { "梁截面检查 - 300x600" }, Names(m));
        }

        [Fact]
        public void CheckSquareBeamsizeByColor_FilterPerSizeAndColouredTextNotes()
        {
            TestModel m = new TestModel(@"symbol beam 混凝土-矩形梁 KL-300x1000 B=300 H=1000
beam KL-300x600 2F 0 0 6000 0
beam L-200x400 2F 0 3000 6000 3000
beam KL-300x1000 2F 0 6000 6000 6000
textnote 3.5mm 结构平面-2F 0 100 KL1(2) 300X600
textnote 3.5mm 结构平面-2F 0 3100 200*400
textnote 3.5mm 结构平面-2F 6000 100 KL1(2)
textnote 3.5mm 结构平面-2F 0 5000 楼梯
textnote 3.5mm 结构平面-2F 0 5500 3.5
");
            ParameterFilterElement old = ParameterFilterElement.Create(m.Doc, "旧过滤器", new List<ElementId> { new ElementId(BuiltInCategory.OST_Walls) });
            m.Doc.ActiveView.SetFilterVisibility(old.Id, false);
            FamilyInstance[] b = m.All<FamilyInstance>();
            new PlugInMethod().CheckSquareBeamsizeByColor_Rev(m.Doc, m.App.Application);

            // 梁高为四位数的尺寸排在前；视图原有的过滤器都被移除
            string[] sizes = { "300x1000", "200x400", "300x600" };
            Assert.Equal(sizes.Select(s => "梁截面检查 - " + s), Names(m));
            Assert.Equal(new Element[] { b[2] }, Sel(m, "梁截面检查 - 300x1000"));
            Assert.Equal(new Element[] { b[1] }, Sel(m, "梁截面检查 - 200x400"));
            Assert.Equal(new Element[] { b[0] }, Sel(m, "梁截面检查 - 300x600"));
            string[] colours = Colours(m);
            AssertDistinct(colours);
            Assert.Equal(DisplayStyle.ShadingWithEdges, m.Doc.ActiveView.DisplayStyle);

            // 不含 x、L、. 的文字删除；其余按尺寸改用同色的文字类型（“KL1(2)”取同名集中标注的尺寸）
            TextNote[] t = m.All<TextNote>();
            Assert.Equal(new[] { "KL1(2) 300x600", "200x400", "KL1(2)", "3.5" }, t.Select(x => x.Text));
            Func<TextNote, string> colourOf = x => string.Join(",", new[] { 0, 8, 16 }.Select(k =>   // 颜色值 = (B*256+G)*256+R
                m.Doc.GetElement(x.GetTypeId()).get_Parameter(BuiltInParameter.LINE_COLOR).AsInteger() >> k & 255));
            Assert.Equal("梁截面检查 - 300x600", m.Doc.GetElement(t[0].GetTypeId()).Name);
            Assert.Equal(colours[2], colourOf(t[0]));
            Assert.Equal(colours[1], colourOf(t[1]));
            Assert.Equal(colours[2], colourOf(t[2]));
            Assert.Equal("3.5mm", m.Doc.GetElement(t[3].GetTypeId()).Name);
            Assert.Equal(3.5, TestModel.Mm(m.Doc.GetElement(t[1].GetTypeId()).get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble()));

            // 再运行：用回同名的过滤器与文字类型
            int types = m.All<TextNoteType>().Length;
            new PlugInMethod().CheckSquareBeamsizeByColor_Rev(m.Doc, m.App.Application);
            Assert.Equal(4, m.All<ParameterFilterElement>().Length);
            Assert.Equal(types, m.All<TextNoteType>().Length);
            Assert.Equal(colours, Colours(m));
        }
    }
}
