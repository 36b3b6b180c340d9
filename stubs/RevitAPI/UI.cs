// Revit API 的替身（stand-in）：在 Revit 之外运行 PlugIn_Rev 用。本文件：用户一侧（命令、对话框、拾取、外部事件），经控制台交互；另有特性、异常与几个占位命名空间。
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        internal static UIApplication Current;   // 最近创建的 UIApplication，外部事件在它上面执行
        public UIApplication(Autodesk.Revit.ApplicationServices.Application application)
        {
            Application = application;
            Current = this;
        }
        public Autodesk.Revit.ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument { get; private set; }

        public UIDocument OpenAndActivateDocument(string path)
        {
            return ActiveUIDocument = new UIDocument(Application.OpenDocumentFile(path));
        }
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; Selection = new Autodesk.Revit.UI.Selection.Selection(this); }
        public Document Document { get; }
        public Selection.Selection Selection { get; }
        public View ActiveView
        {
            get { return Document.ActiveView; }
            set { Document.ActiveView = value; }
        }
        // 只有一个打开的视图：文档的当前视图
        public IList<UIView> GetOpenUIViews()
        {
            List<UIView> list = new List<UIView>();
            if (Document.ActiveView != null) list.Add(new UIView(Document, Document.ActiveView.Id));
            return list;
        }
    }

    public class UIView
    {
        readonly Document doc;
        internal UIView(Document doc, ElementId viewId) { this.doc = doc; ViewId = viewId; }
        public ElementId ViewId { get; }

        // 固定的屏幕窗口
        public Rectangle GetWindowRectangle() { return new Rectangle(0, 0, 1600, 900); }

        // 视图中图元包围盒的并集；Z 取视图标高；没有图元时取原点周围 100 英尺见方
        public IList<XYZ> GetZoomCorners()
        {
            View view = doc.GetElement(ViewId) as View;
            double z = view?.GenLevel?.Elevation ?? 0;
            double x0 = double.MaxValue, y0 = double.MaxValue, x1 = double.MinValue, y1 = double.MinValue;
            foreach (Element e in new FilteredElementCollector(doc, ViewId))
            {
                BoundingBoxXYZ bb = e.get_BoundingBox(view);
                if (bb == null) continue;
                x0 = Math.Min(x0, bb.Min.X); y0 = Math.Min(y0, bb.Min.Y);
                x1 = Math.Max(x1, bb.Max.X); y1 = Math.Max(y1, bb.Max.Y);
            }
            if (x0 > x1) { x0 = y0 = -50; x1 = y1 = 50; }
            return new List<XYZ> { new XYZ(x0, y0, z), new XYZ(x1, y1, z) };
        }
    }

    public enum TaskDialogResult { Cancel = 2, Close = 8, CommandLink1 = 1001, CommandLink2 = 1002 }
    public enum TaskDialogCommandLinkId { CommandLink1 = 1001, CommandLink2 = 1002 }

    public class TaskDialog
    {
        readonly string title;
        readonly List<KeyValuePair<TaskDialogCommandLinkId, string>> links = new List<KeyValuePair<TaskDialogCommandLinkId, string>>();
        public TaskDialog(string title) { this.title = title; }
        public string MainContent { get; set; }

        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            Console.WriteLine(title + ": " + mainInstruction);
            return TaskDialogResult.Close;
        }

        public void AddCommandLink(TaskDialogCommandLinkId id, string mainInstruction)
        {
            links.Add(new KeyValuePair<TaskDialogCommandLinkId, string>(id, mainInstruction));
        }

        // 输入链接的序号；空行或输入结束即取消
        public TaskDialogResult Show()
        {
            Console.WriteLine(title + ": " + MainContent);
            for (int i = 0; i < links.Count; i++) Console.WriteLine("  " + (i + 1) + ". " + links[i].Value);
            string line = ConsoleUser.ReadLine("> ");
            int n;
            if (int.TryParse(line, out n) && n >= 1 && n <= links.Count) return (TaskDialogResult)(int)links[n - 1].Key;
            return TaskDialogResult.Cancel;
        }
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public class ExternalEvent
    {
        readonly IExternalEventHandler handler;
        ExternalEvent(IExternalEventHandler handler) { this.handler = handler; }
        public static ExternalEvent Create(IExternalEventHandler handler) { return new ExternalEvent(handler); }
        // 立即在当前 UIApplication 上执行
        public void Raise() { handler.Execute(UIApplication.Current); }
    }

    // 控制台上的用户：输入被重定向时回显，便于看记录
    internal static class ConsoleUser
    {
        internal static string ReadLine(string prompt)
        {
            Console.Write(prompt);
            string line = Console.In.ReadLine();
            if (Console.IsInputRedirected) Console.WriteLine(line);
            return line?.Trim();
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum PickBoxStyle { Crossing, Enclosing, Directional }

    public class PickedBox
    {
        internal PickedBox(XYZ min, XYZ max) { Min = min; Max = max; }
        public XYZ Min { get; }
        public XYZ Max { get; }
    }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    public class Selection
    {
        readonly UIDocument uidoc;
        internal List<ElementId> Ids = new List<ElementId>();   // 当前选中（高亮）的图元
        internal Selection(UIDocument uidoc) { this.uidoc = uidoc; }

        public XYZ PickPoint(string prompt) { return ReadPoint(prompt); }

        public PickedBox PickBox(PickBoxStyle style, string prompt)
        {
            XYZ a = ReadPoint(prompt), b = ReadPoint("对角点");
            return new PickedBox(new XYZ(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), a.Z), new XYZ(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), a.Z));
        }

        public void SetElementIds(ICollection<ElementId> elementIds) { Ids = elementIds.ToList(); }

        // 读一个点 "x y"（毫米）；空行或输入结束即同 Esc
        XYZ ReadPoint(string prompt)
        {
            string line = ConsoleUser.ReadLine(prompt + " (x y mm): ");
            if (string.IsNullOrEmpty(line)) throw new Autodesk.Revit.Exceptions.OperationCanceledException();
            double[] v = line.Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => double.Parse(s, CultureInfo.InvariantCulture) / 304.8).ToArray();
            return new XYZ(v[0], v[1], uidoc.Document.ActiveView?.GenLevel?.Elevation ?? 0);
        }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual = 1, ReadOnly = 2 }
    public enum RegenerationOption { Manual = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { }
    }
}

namespace Autodesk.Revit.Exceptions
{
    // 拾取时按 Esc
    public class OperationCanceledException : Exception
    {
        public OperationCanceledException() : base("用户中止了拾取操作。") { }
    }
}

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        public static IntPtr ApplicationWindow { get { return IntPtr.Zero; } }
    }
}

// 插件导入但未使用的命名空间：各放一个真实类型
namespace Autodesk.Revit.DB.Architecture { public class Room : Element { } }
namespace Autodesk.Revit.DB.Analysis { public class AnalysisDisplayStyle : Element { } }
namespace Autodesk.Revit.DB.ExtensibleStorage { public class Schema { } }
namespace Autodesk.Revit.DB.Visual { public class Asset { } }
