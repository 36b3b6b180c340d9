// 连接与剪切经 JoinAndCutElement 的逐层方法运行；构件尺寸标注按 TagElementSize 命令调用 PlugInMethod 的方式运行（两命令的窗口是 WPF，在此不能运行）
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Xunit;

namespace PlugIn_Rev.Tests
{
    public class JoinAndTagTests
    {
        // ---------- 连接与剪切 ----------
        // 柱 1F→2F、2F 的梁、墙 1F→2F、2F 的板两两相交；柱 2F→3F 只在底面碰到 2F 的梁
        const string Floor2F = @"
column KZ-500x500 1F 2F 0 0
beam KL-300x600 2F 0 0 6000 0
wall 剪力墙-200 1F 2F 0 0 0 6000
floor 楼板-120 2F 0 0 6000 6000
column KZ-500x500 2F 3F 0 0
";

        // JoinAndCutElement 对一个楼层所做；true 为窗口按钮的缺省文字（柱 剪切 墙/板，墙 剪切 梁/板，梁 剪切 板），false 为点击后的文字，两个连接勾选框都勾上
        static void JoinAndCut(TestModel m, string lev, bool zq, bool zb, bool ql, bool qb, bool lb)
        {
            Tran(m.Doc, () => new JoinAndCutElement().JoinAndCutByLevel(m.Doc, m.Level(lev), "柱 剪切 梁", zq ? "柱 剪切 墙" : "墙 剪切 柱",
                zb ? "柱 剪切 板" : "板 剪切 柱", ql ? "墙 剪切 梁" : "梁 剪切 墙", qb ? "墙 剪切 板" : "板 剪切 墙", lb ? "梁 剪切 板" : "板 剪切 梁", true, true));
        }

        static void Tran(Document doc, Action a) { Transaction t = new Transaction(doc, "测试"); t.Start(); a(); t.Commit(); }

        // a 与 b 已连接且 a 是切割者
        static bool Cuts(TestModel m, Element a, Element b) { return JoinGeometryUtils.AreElementsJoined(m.Doc, a, b) && JoinGeometryUtils.IsCuttingElementInJoin(m.Doc, a, b); }

        [Fact]
        public void JoinAndCut_JoinsTheLevelsPairsInTheButtonsOrder()
        {
            TestModel m = new TestModel(Floor2F);
            FamilyInstance[] fi = m.All<FamilyInstance>();
            Element c = fi[0], b = fi[1], c3 = fi[2], w = m.All<Wall>()[0], fl = m.All<Floor>()[0];

            JoinAndCut(m, "2F", true, true, true, true, true);

            Assert.True(Cuts(m, c, b) && Cuts(m, c, w) && Cuts(m, c, fl));
            Assert.True(Cuts(m, w, b) && Cuts(m, w, fl) && Cuts(m, b, fl));
            // 2F→3F 的柱不穿过 2F 的梁：不连接
            Assert.False(JoinGeometryUtils.AreElementsJoined(m.Doc, c3, b));
            Assert.Equal(6, m.Doc.Joins.Count);
        }

        [Fact]
        public void JoinAndCut_SwitchesJoinedPairsToTheOtherButtons()
        {
            TestModel m = new TestModel(Floor2F);
            FamilyInstance[] fi = m.All<FamilyInstance>();
            Element c = fi[0], b = fi[1], w = m.All<Wall>()[0], fl = m.All<Floor>()[0];
            JoinAndCut(m, "2F", true, true, true, true, true);

            // 再按另一种顺序执行：已连接的各对换成另一方切割（柱 剪切 梁 没有另一种）
            JoinAndCut(m, "2F", false, false, false, false, false);

            Assert.True(Cuts(m, c, b) && Cuts(m, w, c) && Cuts(m, fl, c));
            Assert.True(Cuts(m, b, w) && Cuts(m, fl, w) && Cuts(m, fl, b));
            Assert.Equal(6, m.Doc.Joins.Count);
        }

        [Fact]
        public void BeamJoinBeam_DeeperBeamCutsTheShallowerOne()
        {
            TestModel m = new TestModel(@"
beam KL-300x600 2F 0 0 6000 0
beam L-200x400 2F 3000 -1000 3000 1000
beam L-200x400 2F 5000 -1000 5000 1000
");
            FamilyInstance[] fi = m.All<FamilyInstance>();
            List<Element> beams = new PlugInMethod().GetBeamCollectorByLevel_Rev(m.Doc, m.Level("2F")).ToList();
            // 第一根次梁已连接，但次梁切割主梁
            Tran(m.Doc, () => JoinGeometryUtils.JoinGeometry(m.Doc, fi[1], fi[0]));

            Tran(m.Doc, () => new PlugInMethod().LetBeamJoinBeamBySelected_Rev(m.Doc, beams, new Options()));

            Assert.True(Cuts(m, fi[0], fi[1]) && Cuts(m, fi[0], fi[2]));
            Assert.Equal(2, m.Doc.Joins.Count);
        }

        [Fact]
        public void ElementAJoinElementB_JoinsOnlyElementsThatMeet()
        {
            // 斜梁的包围盒盖住两根柱，只有 (3000,3000) 的柱与梁相交
            TestModel m = new TestModel(@"
beam KL-300x600 2F 0 0 6000 6000
column KZ-500x500 1F 2F 3000 3000
column KZ-500x500 1F 2F 5000 1000
");
            FamilyInstance[] fi = m.All<FamilyInstance>();

            Tran(m.Doc, () => new PlugInMethod().LetElementAJoinElementB_Rev(m.Doc, new List<Element> { fi[0] }, new List<Element> { fi[1], fi[2] }, new Options()));

            Assert.True(JoinGeometryUtils.AreElementsJoined(m.Doc, fi[0], fi[1]));
            Assert.False(JoinGeometryUtils.AreElementsJoined(m.Doc, fi[0], fi[2]));
        }

        [Fact]
        public void BeamCutConsAndStairsColumn_SwitchesOnlyJoinedConstructionColumnsUnderNonRingBeams()
        {
            // 每行一对柱、梁：构造柱+框架梁、框架柱+框架梁、构造柱+圈梁、构造柱+框架梁（未连接）
            TestModel m = new TestModel(@"
symbol column 混凝土-构造柱 GZ-200x200 B=200 H=200
symbol beam 混凝土-圈梁 QL-200x300 B=200 H=300
column GZ-200x200 1F 2F 0 0
beam KL-300x600 2F -1000 0 3000 0
column KZ-500x500 1F 2F 0 6000
beam KL-300x600 2F -1000 6000 3000 6000
column GZ-200x200 1F 2F 0 12000
beam QL-200x300 2F -1000 12000 3000 12000
column GZ-200x200 1F 2F 0 18000
beam KL-300x600 2F -1000 18000 3000 18000
");
            FamilyInstance[] fi = m.All<FamilyInstance>();
            List<Element> cols = new List<Element> { fi[0], fi[2], fi[4], fi[6] }, beams = new List<Element> { fi[1], fi[3], fi[5], fi[7] };
            PlugInMethod f = new PlugInMethod();
            // 先柱剪切梁（最后一对除外）
            Tran(m.Doc, () => f.LetColumnCutBeamBySelected_Rev(m.Doc, cols.Take(3).ToList(), beams, new Options()));

            Tran(m.Doc, () => f.LetBeamCutConsAndStairsColumnBySelected_Rev(m.Doc, beams, cols, new Options()));

            Assert.True(Cuts(m, fi[1], fi[0]) && Cuts(m, fi[2], fi[3]) && Cuts(m, fi[4], fi[5]));
            // 只调整已有的连接，不新建
            Assert.False(JoinGeometryUtils.AreElementsJoined(m.Doc, fi[6], fi[7]));
        }

        [Fact]
        public void BeamCutBrudgingAndLowSlab_BeamCutsCantileverAndLoweredSlabs()
        {
            // 每对梁、板：挑板；降板 -50；与降板顶平的梁；普通板
            TestModel m = new TestModel(@"
floortype 挑板-100 100
beam KL-300x600 2F 0 0 6000 0
floor 挑板-100 2F 0 -1500 6000 100
beam KL-300x600 2F 0 6000 6000 6000
floor 楼板-120 2F 0 5900 6000 7500 -50
beam KL-300x600 2F 0 12000 6000 12000 -50 -50
floor 楼板-120 2F 0 11900 6000 13500 -50
beam KL-300x600 2F 0 18000 6000 18000
floor 楼板-150 2F 0 17900 6000 19500
");
            List<Element> b = m.All<FamilyInstance>().Cast<Element>().ToList(), fl = m.All<Floor>().Cast<Element>().ToList();
            PlugInMethod f = new PlugInMethod();
            Tran(m.Doc, () => f.LetFloorCutBeamBySelected_Rev(m.Doc, fl, b, new Options()));

            Tran(m.Doc, () => f.LetBeamCutBrudgingAndLowSlabBySelected_Rev(m.Doc, b, fl, new Options()));

            // 挑板、降板改由梁剪切；梁顶与板顶平、普通板仍是板剪切梁
            Assert.True(Cuts(m, b[0], fl[0]) && Cuts(m, b[1], fl[1]));
            Assert.True(Cuts(m, fl[2], b[2]) && Cuts(m, fl[3], b[3]));
        }

        // ---------- 构件尺寸标注 ----------
        const string TagTypes = @"
symbol columntag 结构柱标记 S_柱类型标记
symbol columntag 结构柱标记 S_柱类型标记-无引线
symbol beamtag 结构框架标记 S_梁截面标记
symbol walltag 墙标记 S_墙标记
symbol floortag 楼板标记 S_板标记
";

        static FamilySymbol TagType(TestModel m, string name) { return m.All<FamilySymbol>().Single(s => s.Name == name); }

        // 标记：被标记图元、标记类型、标记头位置（mm）
        static void AssertTag(IndependentTag t, Element e, string type, double x, double y, double z)
        {
            Assert.Equal(e.Id, t.TaggedElementId);
            Assert.Equal(type, t.Name);
            Assert.Equal(x, TestModel.Mm(t.TagHeadPosition.X), 3);
            Assert.Equal(y, TestModel.Mm(t.TagHeadPosition.Y), 3);
            Assert.Equal(z, TestModel.Mm(t.TagHeadPosition.Z), 3);
        }

        [Fact]
        public void TagElementSize_TagsEachElementNotOfTheCommonTypeAndReturnsThatType()
        {
            TestModel m = new TestModel(TagTypes + @"
column KZ-500x500 1F 2F 0 0
column KZ-500x500 1F 2F 6000 0
column KZ-600x600 1F 2F 6000 6000
column KZ-500x500 1F 2F 0 6000
beam KL-300x600 2F 0 0 6000 0
beam L-200x400 2F 0 3000 6000 3000
beam KL-300x600 2F 0 6000 6000 6000
wall 剪力墙-200 1F 2F 0 -3000 6000 -3000
wall 剪力墙-300 1F 2F 0 -9000 6000 -9000
wall 剪力墙-200 1F 2F 0 -6000 6000 -6000
floor 楼板-120 2F 0 0 3000 3000
floor 楼板-150 2F 0 3000 6000 6000
floor 楼板-120 2F 3000 0 6000 3000
");
            Document doc = m.Doc;
            View v = doc.ActiveView;
            PlugInMethod f = new PlugInMethod();
            FamilyInstance[] fi = m.All<FamilyInstance>();

            // 同 TagElementSize：先标柱，刚标的柱标记交给梁、墙
            Assert.Equal("KZ-500x500", f.TagColumnSection_Rev(doc, v, TagType(m, "S_柱类型标记"), TagType(m, "S_柱类型标记-无引线"), true));
            List<IndependentTag> coltags = m.All<IndependentTag>().ToList();
            Assert.Equal("KL-300x600", f.TagBeamSection_Rev(doc, v, TagType(m, "S_梁截面标记"), true, coltags));
            Assert.Equal("剪力墙-200", f.TagWallSection_Rev(doc, v, TagType(m, "S_墙标记"), true, coltags));
            Assert.Equal("楼板-120", f.TagFloorSection_Rev(doc, v, TagType(m, "S_板标记"), true));

            IndependentTag[] tags = m.All<IndependentTag>();
            Assert.Equal(4, tags.Length);
            // 柱：截面右上角；梁：中点向下偏 B + 0.08 英尺；墙：中点向下偏 厚 + 0.27 英尺；板：包围盒中心，标高处
            AssertTag(tags[0], fi[2], "S_柱类型标记", 6300, 6300, 0);
            AssertTag(tags[1], fi[5], "S_梁截面标记", 3000, 3000 - 200 - 24.384, 0);
            AssertTag(tags[2], m.All<Wall>()[1], "S_墙标记", 3000, -9000 - 300 - 82.296, 0);
            AssertTag(tags[3], m.All<Floor>()[1], "S_板标记", 3000, 4500, 3600);
        }

        [Fact]
        public void TagWallAndBeamSection_WallWithoutWidthCrossingIsNoObstacle()
        {
            // 无宽度参数的墙（如幕墙）穿过墙与梁的包围盒
            TestModel m = new TestModel(TagTypes + @"walltype 幕墙
wall 剪力墙-200 1F 2F 0 -3000 6000 -3000
wall 幕墙 1F 2F 3000 -4000 3000 -2000
beam KL-300x600 2F 0 -2500 6000 -2500
");
            PlugInMethod f = new PlugInMethod();
            f.TagBeamSection_Rev(m.Doc, m.Doc.ActiveView, TagType(m, "S_梁截面标记"), false, new List<IndependentTag>());
            f.TagWallSection_Rev(m.Doc, m.Doc.ActiveView, TagType(m, "S_墙标记"), false, new List<IndependentTag>());

            Assert.Equal(new[] { "S_梁截面标记", "S_墙标记", "S_墙标记" }, m.All<IndependentTag>().Select(t => t.Name));
        }

        [Fact]
        public void TagFloorSection_UseCommonWithASingleFloorTagsItAndReturnsNoType()
        {
            TestModel m = new TestModel(TagTypes + "floor 楼板-120 2F 0 0 6000 3000\n");

            string common = new PlugInMethod().TagFloorSection_Rev(m.Doc, m.Doc.ActiveView, TagType(m, "S_板标记"), true);

            Assert.Equal("", common);
            AssertTag(m.All<IndependentTag>().Single(), m.All<Floor>()[0], "S_板标记", 3000, 1500, 3600);
        }

        [Fact]
        public void TagColumnSection_StackedColumnsOfTwoTypesGetTheUpperTaggedAndTheLowerBesideIt()
        {
            // 上下相接的两根柱在 2F 平面中都可见
            TestModel m = new TestModel(TagTypes + "column KZ-600x600 1F 2F 0 0\ncolumn KZ-500x500 2F 3F 0 0\n");
            FamilyInstance[] fi = m.All<FamilyInstance>();

            new PlugInMethod().TagColumnSection_Rev(m.Doc, m.Doc.ActiveView, TagType(m, "S_柱类型标记"), TagType(m, "S_柱类型标记-无引线"), false);

            IndependentTag[] tags = m.All<IndependentTag>();
            Assert.Equal(2, tags.Length);
            AssertTag(tags[0], fi[1], "S_柱类型标记", 250, 250, 0);
            // 下柱的无引线标记在上柱标记点右上 (570, 100) mm
            AssertTag(tags[1], fi[0], "S_柱类型标记-无引线", 820, 350, 0);
        }
    }
}
