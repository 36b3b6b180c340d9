/*
 * Revit command that creates a 3D view for the level of the active plan view. It passes the
 * document, the active view and the UIDocument to PlugInMethod.Show3DViewOfOneFloorview_Rev. It
 * runs only when the active view is a ViewPlan with a generating level; otherwise it shows a
 * message naming two likely causes and returns Failed.
 */
using System.Windows.Controls;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.ApplicationServices;

namespace PlugIn_Rev
{
    //生成当前活动视图对应标高的三维视图
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class Show3DViewOfOneFloorview : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiapp = commandData.Application;
            Autodesk.Revit.ApplicationServices.Application app = uiapp.Application;
            Document doc = uiapp.ActiveUIDocument.Document;
            UIDocument uiDoc = uiapp.ActiveUIDocument;

            PlugInMethod plugFun = new PlugInMethod();

            // All three tests must hold. A 3D view, for example, fails the ViewPlan test, and a
            // plan with no GenLevel is refused as well.
            if (doc.ActiveView != null && doc.ActiveView.GenLevel != null && doc.ActiveView is ViewPlan)//必须是锁定在标高平面视图下，才可执行
            {
                plugFun.Show3DViewOfOneFloorview_Rev(doc, doc.ActiveView, uiDoc);
                return Result.Succeeded;
            }
            else
            {
                TaskDialog.Show("提示", "生成视图失败，原因可能是：\r\n1.未激活当前视图（点击视图激活即可）;\r\n2.当前视图不是与标高对应的平面视图。");
                return Result.Failed;
            }
        }
    }
}
