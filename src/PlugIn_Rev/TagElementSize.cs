// 构件尺寸标注命令：在当前视图或所选关联视图中标注柱、梁、墙、板的截面
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using PlugIn_Rev.PlugInWindows;

namespace PlugIn_Rev
{
    //构件尺寸标注
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class TagElementSize : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiapp = commandData.Application;
            Document doc = uiapp.ActiveUIDocument.Document;
            UIDocument uiDoc = uiapp.ActiveUIDocument;

            //模型须已保存（窗口的记录文件放在模型旁）
            if (PlugInCommonTool.TipForSaveAs(doc, uiapp) == false) { return Result.Cancelled; }

            //视图
            View view = doc.ActiveView;
            UIView uiActiveView = null;
            foreach (UIView temp in uiDoc.GetOpenUIViews())
            {
                if (temp.ViewId.Equals(view.Id)) { uiActiveView = temp; break; }
            }
            if (uiActiveView == null)
            {
                TaskDialog.Show("消息提醒", "请点击到视图中再执行操作。");
                return Result.Failed;
            }

            //模型中视图的子规程
            List<string> zgcList = new List<string>();
            foreach (Element itm in new FilteredElementCollector(doc).OfClass(typeof(View)))
            {
                if (itm.GetParameters("子规程").Count <= 0) continue;
                string zgc = itm.GetParameters("子规程").First().AsString();
                if (!string.IsNullOrEmpty(zgc) && !zgcList.Contains(zgc)) zgcList.Add(zgc);
            }

            //创建窗口
            TagElementSizeWindow tesWindow = new TagElementSizeWindow(doc);
            tesWindow.levList = PlugInCommonTool.GetSortedLevel(doc);
            tesWindow.vsWindow.levList = tesWindow.levList;//视图窗口排序用
            tesWindow.rvtzgcList = zgcList;
            tesWindow.ShowDialog();

            List<View> viewList = new List<View>();
            if (tesWindow.flag == 2) viewList.Add(view);
            else if (tesWindow.flag == 1) viewList = tesWindow.vsWindow.selectedviewList;
            else return Result.Cancelled;

            //标记类型：柱用S_柱类型标记，无引线的用另一柱标记类型（没有则同上）
            List<FamilySymbol> colTagTypes = GetTagTypes(doc, BuiltInCategory.OST_StructuralColumnTags);
            FamilySymbol coltagfs = colTagTypes.Find(s => s.Name == "S_柱类型标记");
            FamilySymbol noleadercoltagfs = coltagfs == null ? null : colTagTypes.Find(s => s.Id.IntegerValue != coltagfs.Id.IntegerValue) ?? coltagfs;
            FamilySymbol beamtagfs = GetTagTypes(doc, BuiltInCategory.OST_StructuralFramingTags).FirstOrDefault();
            FamilySymbol walltagfs = GetTagTypes(doc, BuiltInCategory.OST_WallTags).FirstOrDefault();
            FamilySymbol floortagfs = GetTagTypes(doc, BuiltInCategory.OST_FloorTags).FirstOrDefault();

            bool isColumn = tesWindow.checkBox_Column.IsChecked == true;
            bool isBeam = tesWindow.checkBox_Beam.IsChecked == true;
            bool isWall = tesWindow.checkBox_Wall.IsChecked == true;
            bool isFloor = tesWindow.checkBox_Floor.IsChecked == true;
            bool isCommon = tesWindow.checkBox_Common.IsChecked == true;

            //缺少标记类型的构件不标注
            string lack = "";
            if (isColumn && coltagfs == null) { lack += "柱（S_柱类型标记）\r\n"; isColumn = false; }
            if (isBeam && beamtagfs == null) { lack += "梁\r\n"; isBeam = false; }
            if (isWall && walltagfs == null) { lack += "墙\r\n"; isWall = false; }
            if (isFloor && floortagfs == null) { lack += "楼板\r\n"; isFloor = false; }
            if (lack != "") TaskDialog.Show("提示", "模型中没有以下构件的标记类型，不标注：\r\n" + lack);

            PlugInMethod plugFun = new PlugInMethod();
            string common = "";
            foreach (View v in viewList)
            {
                //先标柱，刚标的柱标记交给梁、墙
                List<IndependentTag> coltagList = new List<IndependentTag>();
                if (isColumn)
                {
                    List<int> oldIds = GetColumnTags(doc, v).Select(t => t.Id.IntegerValue).ToList();
                    common += CommonLine(v, "柱", plugFun.TagColumnSection_Rev(doc, v, coltagfs, noleadercoltagfs, isCommon));
                    coltagList = GetColumnTags(doc, v).FindAll(t => !oldIds.Contains(t.Id.IntegerValue));
                }
                if (isBeam) common += CommonLine(v, "梁", plugFun.TagBeamSection_Rev(doc, v, beamtagfs, isCommon, coltagList));
                if (isWall) common += CommonLine(v, "墙", plugFun.TagWallSection_Rev(doc, v, walltagfs, isCommon, coltagList));
                if (isFloor) common += CommonLine(v, "楼板", plugFun.TagFloorSection_Rev(doc, v, floortagfs, isCommon));
            }
            if (common != "") TaskDialog.Show("提示", "未标注的通用类型：\r\n" + common);
            return Result.Succeeded;
        }

        //模型中某类别的标记类型
        private List<FamilySymbol> GetTagTypes(Document doc, BuiltInCategory bic)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).OfCategory(bic).Cast<FamilySymbol>().ToList();
        }

        //视图中的柱标记
        private List<IndependentTag> GetColumnTags(Document doc, View v)
        {
            return new FilteredElementCollector(doc, v.Id).OfCategory(BuiltInCategory.OST_StructuralColumnTags).OfClass(typeof(IndependentTag)).Cast<IndependentTag>().ToList();
        }

        //通用类型名称的显示行
        private string CommonLine(View v, string kind, string name)
        {
            return string.IsNullOrEmpty(name) ? "" : v.Name + " " + kind + "：" + name + "\r\n";
        }
    }
}
