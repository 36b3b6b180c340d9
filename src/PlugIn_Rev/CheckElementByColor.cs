/*
 * Revit external command that opens the colour-check window as a modeless WPF window over the
 * active view. It looks for the open UIView whose ViewId matches the document's active view. If
 * none is found it shows a message and returns Failed. Otherwise it shows the window, owned by the
 * Revit main window, and moves it to the top-left corner of that view's window rectangle.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Diagnostics;
using System.Windows.Interop;
using System.Windows.Controls;

using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.ApplicationServices;

namespace PlugIn_Rev
{
    //按颜色检查图元
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class CheckElementByColor : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiapp = commandData.Application;
            Autodesk.Revit.ApplicationServices.Application app = uiapp.Application;
            Document doc = uiapp.ActiveUIDocument.Document;
            UIDocument uiDoc = uiapp.ActiveUIDocument;

            //视图
            Autodesk.Revit.DB.View view = doc.ActiveView;
            UIView uiActiveView = null;
            IList<UIView> uiOpenViews = uiDoc.GetOpenUIViews();
            // The active View and its on-screen UIView are separate objects, so they are matched
            // by id to get the window rectangle.
            foreach (UIView temp in uiOpenViews)
            {
                if (temp.ViewId.Equals(view.Id))
                {
                    uiActiveView = temp;
                    break;
                }
            }

            if (uiActiveView == null)
            {
                TaskDialog.Show("消息提醒", "请点击到视图中再执行操作。");
                return Result.Failed;
            }
            else
            {
                //创建窗口
                Autodesk.Revit.DB.Rectangle rect = uiActiveView.GetWindowRectangle();

                Window myWindow = new PlugInWindows.CheckByColorWindow(commandData);
                var mainWindowPtr = Process.GetCurrentProcess().MainWindowHandle;
                var helper = new WindowInteropHelper(myWindow);
                // Setting the owner to the Revit process main window keeps this window with Revit,
                // while Show leaves it modeless, so Execute returns Succeeded at once and the
                // window stays open.
                helper.Owner = mainWindowPtr;
                myWindow.Show();

                // Left and Top are set after Show from the rectangle's Left and Top, putting the
                // window at the active view's corner.
                myWindow.Left = rect.Left;
                myWindow.Top = rect.Top;

                return Result.Succeeded;
            }
        }
    }
}
