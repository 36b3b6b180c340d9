// 连接与剪切命令：按所选楼层，依窗口按钮所示顺序连接并剪切柱、梁、墙、板
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using PlugIn_Rev.PlugInWindows;

namespace PlugIn_Rev
{
    //连接与剪切
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class JoinAndCutElement : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiapp = commandData.Application;
            Document doc = uiapp.ActiveUIDocument.Document;
            UIDocument uiDoc = uiapp.ActiveUIDocument;

            //模型须已保存（窗口的记录文件放在模型旁）
            if (PlugInCommonTool.TipForSaveAs(doc, uiapp) == false) { return Result.Cancelled; }

            //视图
            UIView uiActiveView = null;
            foreach (UIView temp in uiDoc.GetOpenUIViews())
            {
                if (temp.ViewId.Equals(doc.ActiveView.Id)) { uiActiveView = temp; break; }
            }
            if (uiActiveView == null)
            {
                TaskDialog.Show("消息提醒", "请点击到视图中再执行操作。");
                return Result.Failed;
            }

            //创建窗口
            JoinAndCutElementWindow jcWindow = new JoinAndCutElementWindow(doc);
            jcWindow.levList = PlugInCommonTool.GetSortedLevel(doc);
            jcWindow.lsfcWindow.levList = jcWindow.levList;//楼层窗口排序用
            jcWindow.ShowDialog();
            if (jcWindow.flag != 1) return Result.Cancelled;

            //按钮所示的剪切顺序
            string zl = jcWindow.buttonZL.Content as string;
            string zq = jcWindow.buttonZQ.Content as string;
            string zb = jcWindow.buttonZB.Content as string;
            string ql = jcWindow.buttonQL.Content as string;
            string qb = jcWindow.buttonQB.Content as string;
            string lb = jcWindow.buttonLB.Content as string;

            Transaction tran = new Transaction(doc, "连接与剪切");
            tran.Start();
            foreach (object levName in jcWindow.lsfcWindow.listBox2.Items)
            {
                Level lev = jcWindow.levList.Find(l => l.Name == levName as string);
                if (lev == null) continue;
                JoinAndCutByLevel(doc, lev, zl, zq, zb, ql, qb, lb, jcWindow.checkBox_bz.IsChecked == true, jcWindow.checkBox_lb.IsChecked == true);
            }
            tran.Commit();
            return Result.Succeeded;
        }

        //对一个楼层按按钮所示的顺序连接并剪切（不含窗口）：柱取顶部标高为该层的（穿过该层的梁、板），墙也取顶部约束为该层的
        public void JoinAndCutByLevel(Document doc, Level lev, string zl, string zq, string zb, string ql, string qb, string lb, bool joinFloorColumn, bool joinBeamFloor)
        {
            PlugInMethod plugFun = new PlugInMethod();
            Options opt = new Options();
            ElementParameterFilter topFilter = new ElementParameterFilter(new FilterElementIdRule(
                new ParameterValueProvider(new ElementId((int)BuiltInParameter.FAMILY_TOP_LEVEL_PARAM)), new FilterNumericEquals(), lev.Id));
            List<Element> colList = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_StructuralColumns).OfClass(typeof(FamilyInstance)).WherePasses(topFilter).ToList();
            List<Element> beamList = plugFun.GetBeamCollectorByLevel_Rev(doc, lev).ToList();
            List<Element> wallList = plugFun.GetWallCollectorByLevel_Rev(doc, lev).ToList();
            List<Element> floorList = plugFun.GetFloorCollectorByLevel_Rev(doc, lev).ToList();

            //柱与梁
            if (zl == "柱 剪切 梁") plugFun.LetColumnCutBeamBySelected_Rev(doc, colList, beamList, opt);
            //柱与墙
            if (zq == "柱 剪切 墙") plugFun.LetColumnCutWallBySelected_Rev(doc, colList, wallList, opt);
            else plugFun.LetWallCutColumnBySelected_Rev(doc, wallList, colList, opt);
            //柱与板（板与柱连接）
            if (joinFloorColumn)
            {
                if (zb == "柱 剪切 板") plugFun.LetColumnCutFloorBySelected_Rev(doc, colList, floorList, opt);
                else plugFun.LetFloorCutColumnBySelected_Rev(doc, floorList, colList, opt);
            }
            //墙与梁
            if (ql == "墙 剪切 梁") plugFun.LetWallCutBeamBySelected_Rev(doc, wallList, beamList, opt);
            else plugFun.LetBeamCutWallBySelected_Rev(doc, beamList, wallList, opt);
            //墙与板
            if (qb == "墙 剪切 板") plugFun.LetWallCutFloorBySelected_Rev(doc, wallList, floorList, opt);
            else plugFun.LetFloorCutWallBySelected_Rev(doc, floorList, wallList, opt);
            //梁与板（板剪切梁时须勾选梁与板连接）
            if (lb == "梁 剪切 板") plugFun.LetBeamCutFloorBySelected_Rev(doc, beamList, floorList, opt);
            else if (joinBeamFloor) plugFun.LetFloorCutBeamBySelected_Rev(doc, floorList, beamList, opt);
        }
    }
}
