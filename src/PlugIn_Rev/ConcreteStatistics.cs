// 打开混凝土量统计窗口的命令（窗口自行统计、显示各标高的混凝土量）
using System.Collections.Generic;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PlugIn_Rev
{
    //混凝土量统计
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class ConcreteStatistics : IExternalCommand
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
            ConcreteStatisticsWindow csWindow = new ConcreteStatisticsWindow(doc);
            csWindow.levList = PlugInCommonTool.GetSortedLevel(doc);
            csWindow.ShowDialog();
            return Result.Succeeded;
        }
    }
}
