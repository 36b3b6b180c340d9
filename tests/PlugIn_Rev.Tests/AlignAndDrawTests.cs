// 对齐到线、板偏移填充、梁定位检查、梁快标、板洞线、折断线与边缘构件拉伸：按方法签名调用（树中没有调用它们的命令）
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Xunit;

namespace PlugIn_Rev.Tests
{
    public class AlignAndDrawTests
    {
        const double Ft = 1 / 304.8;
        static XYZ P(double x, double y) { return new XYZ(x * Ft, y * Ft, 0); }
        static double[] Xy(XYZ p) { return new[] { TestModel.Mm(p.X), TestModel.Mm(p.Y) }; }
        static XYZ End(Element e, int i) { return ((LocationCurve)e.Location).Curve.GetEndPoint(i); }
        static double Par(Element e, string name) { return TestModel.Mm(e.GetParameters(name).First().AsDouble()); }
        static UIView View(TestModel m) { return m.UIDoc.GetOpenUIViews()[0]; }

        [Fact]
        public void AlignBeamToLine_PutsNearestBeamSideOnLinePickedOnWallFace()
        {
            TestModel m = new TestModel("wall 剪力墙-200 1F 2F 0 1000 6000 1000\nbeam KL-300x600 2F 0 0 6000 0\nbeam KL-300x600 2F 3000 -3000 3000 -1000\n");
            FamilyInstance[] beams = m.All<FamilyInstance>();
            PlugInMethod pm = new PlugInMethod();
            // 墙下表面在 y=900；点在墙内部时不落在任何边上
            Line line = pm.GetLineFromPointAtBeamWallCol_Rev(m.Doc, P(3000, 900), m.All<Wall>()[0]);
            Assert.Null(pm.GetLineFromPointAtBeamWallCol_Rev(m.Doc, P(3000, 1000), m.All<Wall>()[0]));
            Assert.Equal(new[] { 0.0, 900, 0, 6000, 900, 0 }, new[] { line.GetEndPoint(0), line.GetEndPoint(1) }.SelectMany(p => new[] { p.X, p.Y, p.Z }).Select(TestModel.Mm));

            pm.AlignBeamToLine_Rev(m.Doc, beams.Cast<Element>().ToList(), line);
            // 梁上侧边 150 → 900：梁轴线移到 750，标高不变；与线垂直的梁不动
            Assert.Equal(new[] { 6000.0, 750, 3600 }, Xy(End(beams[0], 1)).Concat(new[] { TestModel.Mm(End(beams[0], 1).Z) }));
            Assert.Equal(new[] { 3000.0, -3000 }, Xy(End(beams[1], 0)));
        }

        [Fact]
        public void AlignColumToLine_PutsNearestColumnSideOnLinePickedOnBeamSide()
        {
            TestModel m = new TestModel("beam KL-300x600 2F 0 0 6000 0\ncolumn KZ-500x500 1F 2F 1000 3000\n");
            PlugInMethod pm = new PlugInMethod();
            Line line = pm.GetLineFromPointAtBeamWallCol_Rev(m.Doc, P(3000, 150), m.All<FamilyInstance>()[0]);
            FamilyInstance col = m.All<FamilyInstance>()[1];
            pm.AlignColumToLine_Rev(m.Doc, new List<Element> { col }, line);
            // 柱下侧边 2750 → 150：柱心移到 400
            Assert.Equal(new[] { 1000.0, 400 }, Xy(((LocationPoint)col.Location).Point));
        }

        [Fact]
        public void AlignWallToLine_PutsNearestWallFaceOnLinePickedOnColumnSide()
        {
            TestModel m = new TestModel("column KZ-600x600 1F 2F 0 0\nwall 剪力墙-300 1F 2F 0 -3000 6000 -3000\n");
            PlugInMethod pm = new PlugInMethod();
            Line line = pm.GetLineFromPointAtBeamWallCol_Rev(m.Doc, P(0, -300), m.All<FamilyInstance>()[0]);
            Wall wall = m.All<Wall>()[0];
            pm.AlignWallToLine_Rev(m.Doc, new List<Element> { wall }, line);
            // 墙上表面 -2850 → -300：墙轴线移到 -450
            Assert.Equal(new[] { 6000.0, -450 }, Xy(End(wall, 1)));
        }

        const string Floors = "floor 楼板-120 2F 0 0 3000 3000\nfloor 楼板-120 2F 3000 0 6000 3000 -100\n";
        static ParameterFilterElement[] FloorFilters(TestModel m)
        {
            return m.Doc.ActiveView.GetFilters().Select(id => (ParameterFilterElement)m.Doc.GetElement(id)).ToArray();
        }

        [Fact]
        public void FillFloorForOffset_GreysFloorsOfEachOffsetWithItsPattern()
        {
            TestModel m = new TestModel(Floors);
            new PlugInMethod().FillFloorForOffset_Rev(m.Doc, m.App.Application, m.Doc.ActiveView, new List<double> { 0, -100 * Ft }, new List<string> { "<实体填充>", "<实体填充>" });

            Floor[] floors = m.All<Floor>();
            ParameterFilterElement[] f = FloorFilters(m);
            Assert.Equal(new[] { "板偏移填充# - 0", "板偏移填充# - -100" }, f.Select(x => x.Name));
            Assert.Equal(new[] { true, false, false, true }, new[] { f[0].Selects(floors[0]), f[0].Selects(floors[1]), f[1].Selects(floors[0]), f[1].Selects(floors[1]) });
            OverrideGraphicSettings o = m.Doc.ActiveView.GetFilterOverrides(f[1].Id);
            ElementId solid = m.All<FillPatternElement>().Single(p => p.Name == "<实体填充>").Id;
            Assert.Equal(new[] { solid, solid }, new[] { o.SurfaceForegroundPatternId, o.CutForegroundPatternId });
            Assert.Equal(new byte[] { 180, 180, 180, 180 }, new[] { o.SurfaceForegroundPatternColor.Red, o.SurfaceForegroundPatternColor.Blue, o.CutForegroundPatternColor.Green, o.CutForegroundPatternColor.Red });
            Assert.True(o.Halftone && m.Doc.ActiveView.GetFilterVisibility(f[1].Id));
        }

        [Fact]
        public void FillFloorForOffset_NoFillOrDroppedOffsetTakesItsFilterOff()
        {
            TestModel m = new TestModel(Floors);
            PlugInMethod pm = new PlugInMethod();
            pm.FillFloorForOffset_Rev(m.Doc, m.App.Application, m.Doc.ActiveView, new List<double> { 0, -100 * Ft }, new List<string> { "<实体填充>", "<实体填充>" });
            // <无填充>：该偏移的过滤器移出视图，过滤器本身保留
            pm.FillFloorForOffset_Rev(m.Doc, m.App.Application, m.Doc.ActiveView, new List<double> { 0, -100 * Ft }, new List<string> { "<实体填充>", "<无填充>" });
            Assert.Equal(new[] { "板偏移填充# - 0" }, FloorFilters(m).Select(x => x.Name));
            // 再只填 -100：沿用原过滤器；不在表中的 0 移出视图
            pm.FillFloorForOffset_Rev(m.Doc, m.App.Application, m.Doc.ActiveView, new List<double> { -100 * Ft }, new List<string> { "<实体填充>" });
            Assert.Equal(new[] { "板偏移填充# - -100" }, FloorFilters(m).Select(x => x.Name));
            Assert.Equal(2, m.All<ParameterFilterElement>().Length);
        }

        // 云线的平面范围（mm）：minX minY maxX maxY
        static double[] CloudBox(RevisionCloud c)
        {
            List<XYZ> p = c.Curves.SelectMany(l => new[] { l.GetEndPoint(0), l.GetEndPoint(1) }).ToList();
            return new[] { p.Min(v => v.X), p.Min(v => v.Y), p.Max(v => v.X), p.Max(v => v.Y) }.Select(TestModel.Mm).ToArray();
        }

        [Fact]
        public void CheckBeamWithoutPosition_CloudsOnlyBeamNotLocatedByColumnSide()
        {
            // 梁边 y=250 与柱边共线；其延长梁随之定位；y=5000 的梁无定位
            TestModel m = new TestModel("column KZ-500x500 1F 2F 0 0\nbeam L-200x400 2F 0 150 6000 150\nbeam L-200x400 2F 6000 150 9000 150\nbeam KL-300x600 2F 0 5000 6000 5000\n");
            new PlugInMethod().CheckBeamWithoutPosition_Rev(m.Doc, m.Doc.ActiveView);

            RevisionCloud cloud = m.All<RevisionCloud>().Single();
            Assert.Equal(m.Doc.ActiveView.Id, cloud.OwnerViewId);
            Assert.Equal(m.All<Revision>().Single().Id, cloud.RevisionId);
            // 梁包围盒外扩 1 英尺
            Assert.Equal(new[] { -304.8, 4545.2, 6304.8, 5454.8 }, CloudBox(cloud));
        }

        [Fact]
        public void CheckBeamWithoutPosition_GridDimensionLocatesBeamOnGridAndCollinearFreeBeamsShareACloud()
        {
            TestModel m = new TestModel("grid A -1000 0 7000 0\ngrid B -1000 5000 7000 5000\nbeam KL-300x600 2F 0 5000 6000 5000\n"
                + "beam KL-300x600 2F 0 8000 3000 8000\nbeam KL-300x600 2F 3000 8000 6000 8000\n");
            ReferenceArray refs = new ReferenceArray();
            foreach (Grid g in m.All<Grid>()) refs.Append(new Reference(g));
            m.Doc.Create.NewDimension(m.Doc.ActiveView, Line.CreateBound(P(-500, 0), P(-500, 5000)), refs);
            new PlugInMethod().CheckBeamWithoutPosition_Rev(m.Doc, m.Doc.ActiveView);

            // 两根共线梁合为一片云线：沿梁全长，两侧各 1 英尺
            Assert.Equal(new[] { 0, 7695.2, 6000, 8304.8 }, CloudBox(m.All<RevisionCloud>().Single()));
        }

        static Dimension QuickBeamDim(TestModel m, params string[] picks)
        {
            TestModel.Input(picks);
            new PlugInMethod().QuickBeamDim_Rev(m.Doc, new XYZ(), View(m), m.UIDoc.Selection);
            return m.All<Dimension>().SingleOrDefault();
        }
        const string TwoBeams = "beam KL-300x600 2F 0 0 6000 0\nbeam KL-300x600 2F 0 3000 6000 3000\n";

        [Fact]
        public void QuickBeamDim_DimensionsClearSpanBetweenBeamsCrossed()
        {
            TestModel m = new TestModel(TwoBeams);
            Dimension d = QuickBeamDim(m, "3000 -1000", "3000 4000", "");
            // 两梁间无板：标内侧边（150 到 2850）
            Assert.Equal(2700, TestModel.Mm(d.Value.Value), 3);
            Assert.All(d.References.Cast<Reference>(), r => Assert.IsType<Edge>(r.GeometryObject));
            Assert.Equal(m.Doc.ActiveView.Id, d.OwnerViewId);
        }

        [Fact]
        public void QuickBeamDim_SlabBetweenBeamsDimensionsCentreLines()
        {
            TestModel m = new TestModel(TwoBeams + "floor 楼板-120 2F 0 0 6000 3000\n");
            Dimension d = QuickBeamDim(m, "3000 -1000", "3000 4000", "");
            Assert.Equal(3000, TestModel.Mm(d.Value.Value), 3);
            Assert.Equal(m.All<FamilyInstance>().Select(b => b.Id), d.References.Cast<Reference>().Select(r => r.ElementId));
        }

        [Fact]
        public void QuickBeamDim_WithoutBeamsDimensionsCrossedGridsAndRejectsMixedDirections()
        {
            TestModel m = new TestModel("grid 1 0 -1000 0 9000\ngrid 2 4500 -1000 4500 9000\nbeam KL-300x600 2F 0 6000 6000 6000\nbeam KL-300x600 2F 3000 6500 3000 9000\n");
            StringWriter console = new StringWriter();
            System.Console.SetOut(console);
            // 第一条线只过两条轴线；第二条线过两根方向不同的梁
            Dimension d = QuickBeamDim(m, "-1000 1000", "5000 1000", "2000 5000", "4000 9000", "");
            Assert.Equal(4500, TestModel.Mm(d.Value.Value), 3);
            Assert.Equal(m.All<Grid>().Select(g => g.Id), d.References.Cast<Reference>().Select(r => r.ElementId));
            Assert.Contains("选中的梁中有方向不一致的项", console.ToString());
        }

        static FamilyInstance[] Details(TestModel m) { return m.All<FamilyInstance>().Where(f => f.OwnerViewId == m.Doc.ActiveView.Id).ToArray(); }
        static double[] Ends(FamilyInstance f) { return Xy(End(f, 0)).Concat(Xy(End(f, 1))).Concat(new[] { TestModel.Mm(End(f, 0).Z) }).ToArray(); }

        [Fact]
        public void MakePlateHoleLine_PlacesHoleLineWithSizesFromThreePicks()
        {
            TestModel m = new TestModel("symbol detail 板洞线 板洞线 a=0\n");
            TestModel.Input("0 0", "1000 0", "1000 800", "");
            new PlugInMethod().MakePlateHoleLine_Rev(m.Doc, View(m), m.All<FamilySymbol>().Single(s => s.Name == "板洞线"), m.UIDoc.Selection);

            FamilyInstance f = Details(m).Single();
            Assert.Equal(new[] { 0.0, 0, 1000, 0, 3600 }, Ends(f));
            // A、B：第三点沿线与离线的距离；a、b：两条收向第三点的线（短边 800 / 2.3 处）交点的位置
            Assert.Equal(new[] { 1000, 800, 825.927, 373.463 }, new[] { "A", "B", "a", "b" }.Select(n => Par(f, n)));
            Assert.Equal(0, f.GetParameters("边框可见").First().AsInteger());
        }

        [Fact]
        public void MakePlateHoleLine_ThirdPointOnRightReversesTheLine()
        {
            TestModel m = new TestModel("symbol detail 板洞线 板洞线 a=0\n");
            TestModel.Input("0 0", "1000 0", "500 -800", "");
            new PlugInMethod().MakePlateHoleLine_Rev(m.Doc, View(m), m.All<FamilySymbol>().Single(s => s.Name == "板洞线"), m.UIDoc.Selection);

            FamilyInstance f = Details(m).Single();
            Assert.Equal(new[] { 1000.0, 0, 0, 0, 3600 }, Ends(f));
            Assert.Equal(new[] { 500.0, 800 }, new[] { "A", "B" }.Select(n => Par(f, n)));
        }

        [Fact]
        public void MakePlateHoleLine_LineAcrossZeroDegreesWithThirdPointOnLeftKeepsPickOrder()
        {
            // 点 1→2 方位 348.7°，第三点方位 15.3°（在线左侧）
            TestModel m = new TestModel("symbol detail 板洞线 板洞线 a=0\n");
            TestModel.Input("5000 5000", "6000 4800", "6100 5300", "");
            new PlugInMethod().MakePlateHoleLine_Rev(m.Doc, View(m), m.All<FamilySymbol>().Single(s => s.Name == "板洞线"), m.UIDoc.Selection);

            FamilyInstance f = Details(m).Single();
            Assert.Equal(new[] { 5000.0, 5000, 6000, 4800, 3600 }, Ends(f));
            Assert.Equal(new[] { 1019.804, 891.434 }, new[] { "A", "a" }.Select(n => Par(f, n)));
        }

        static FamilyInstance[] SectionLines(params string[] picks)
        {
            TestModel m = new TestModel("symbol detail 折断线 折断线 长度=0\n");
            TestModel.Input(picks);
            new PlugInMethod().MakeTagSectionLine_Rev(m.Doc, View(m), m.UIDoc.Selection, m.All<FamilySymbol>().Single(s => s.Name == "折断线"));
            return Details(m);
        }
        // 中点 x、y（mm），转角（度），长度（图纸 mm，比例 1:100）
        static double[] Placed(FamilyInstance f)
        {
            LocationPoint lp = (LocationPoint)f.Location;
            return Xy(lp.Point).Concat(new[] { System.Math.Round(lp.Rotation * 180 / System.Math.PI, 3), System.Math.Round(Par(f, "长度"), 3) }).ToArray();
        }

        [Fact]
        public void MakeTagSectionLine_PlacesBreakLineAtMidpointAlongPicks()
        {
            FamilyInstance f = SectionLines("0 0", "3000 3000", "").Single();
            Assert.Equal(new[] { 1500, 1500, 45, 42.426 }, Placed(f));
        }

        [Fact]
        public void MakeTagSectionLine_SnapsNearlyLevelOrPlumbLinesAndSkipsTooShort()
        {
            FamilyInstance[] f = SectionLines("0 0", "3000 100", "0 0", "0 0", "0 0", "100 3000", "");
            Assert.Equal(2, f.Length);
            Assert.Equal(new[] { 1500.0, 0, 0, 30 }, Placed(f[0]));
            Assert.Equal(new[] { 0.0, 1500, 90, 30 }, Placed(f[1]));
        }

        // 框选两角点、拉伸起点与终点，同 WallMember_Stretch 命令（未输入距离时为 -2）
        static FamilyInstance Stretch(string member, params string[] picks)
        {
            TestModel m = new TestModel("symbol detail 边缘构件 一字形_平面 B=200 H=1000\n" + member);
            TestModel.Input(picks);
            Selection sel = m.UIDoc.Selection;
            PickedBox box = sel.PickBox(PickBoxStyle.Enclosing, "");
            new WallMember_Stretch().WallMemberStretch(m.Doc, box, sel.PickPoint(""), sel.PickPoint(""), -2);
            return Details(m).Single();
        }

        [Fact]
        public void WallMemberStretch_StretchesBoxedEdgeAndMovesMemberOrigin()
        {
            // 一字形：原点在左端中点，沿 x 长 H；把左端向左拉 500
            FamilyInstance f = Stretch("detail 一字形_平面 结构平面-2F 0 0\n", "-100 -200", "100 200", "0 0", "-500 0");
            Assert.Equal(new[] { -500.0, 0, 1500, 200 }, Xy(((LocationPoint)f.Location).Point).Concat(new[] { Par(f, "H"), Par(f, "B") }));
        }

        [Fact]
        public void WallMemberStretch_FollowsMemberRotation()
        {
            // 转 90° 后右端在 y=1000；向上拉 300，原点不动
            FamilyInstance f = Stretch("detail 一字形_平面 结构平面-2F 0 0 90\n", "-200 900", "200 1100", "0 1000", "0 1300");
            Assert.Equal(new[] { 0.0, 0, 1300, 200 }, Xy(((LocationPoint)f.Location).Point).Concat(new[] { Par(f, "H"), Par(f, "B") }));
        }
    }
}
