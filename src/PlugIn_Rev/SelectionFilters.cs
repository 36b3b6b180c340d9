using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using static PlugIn_Rev.CalculateForSlab;
using Autodesk.Revit.DB.ExtensibleStorage;
using static PlugIn_Rev.CalculateForBeam;
using BitmapEncoder = System.Windows.Media.Imaging.BitmapEncoder;
using Size = System.Windows.Size;
using Viewport3D = System.Windows.Controls.Viewport3D;

namespace PlugIn_Rev {
    public class SelectionFilterForAnnotation : ISelectionFilter //框选注释部分的工具类
    {
        public bool AllowElement(Element element)
        {
            if (element.Category.Name == "常规注释" && ((element.Name.Contains("梁集中标注") || element.Name.Contains("梁原位上部钢筋")) || element.Name.Contains("梁原位下部钢筋")))
            {
                return true;
            }
            else return false;
        }
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }

    }


    public class SelectionFilterForAnnotation_slab : ISelectionFilter//框选注释部分的工具类,现在用的是详图项目里的东西
    {
        public bool AllowElement(Element element)
        {
            if (element.Category.Name == "详图项目" && (element.Name.Contains("板负筋_")||element.Name.Contains("板正筋_")))
            {
                return true;
                
            }
            else return false;
        }
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }

    }

    public class SelectionFilterForBeam : ISelectionFilter//选择梁的工具类
    {
        public bool AllowElement(Element element)
        {
            if (element.Category.Name == "结构框架" )
            {
                return true;
            }
            else return false;
        }
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }


    public class SelectionFilterForColumn : ISelectionFilter//选择柱的工具类
    {
        public bool AllowElement(Element element)
        {
            if (element.Category.Name == "结构柱" )
            {
                return true;
            }
            else return false;
        }
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }

    public class SelectionFilterForBeamColumnWallFloor : ISelectionFilter//只能选择梁，板，柱，墙
    {
        public bool AllowElement(Element element)
        {
            if (element.Category.Name == "结构框架" || element.Category.Name == "结构柱" ||element.Category.Name=="墙"|| element.Category.Name == "楼板")
            {
                return true;

            }
            else return false;
        }
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }

    public class MyFailuresPreProcessor : IFailuresPreprocessor { //这个类是用来删除错误信息的
        private string _failureMessage;
        private bool _hasError;

        public string FailureMessage {
            get  { return _failureMessage;}
            set { _failureMessage = value;}
        }

        public bool HasError {

            get { return _hasError; }
            set  { _hasError = value;   }    
        }
        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            //只需要检索错误信息
            IList<FailureMessageAccessor> messages = failuresAccessor.GetFailureMessages();
            if (messages.Count == 0)
            {
                return FailureProcessingResult.Continue;
            }
            foreach (var item in messages)
            {
                if (item.GetSeverity() == FailureSeverity.Error)
                {
                    failuresAccessor.ResolveFailure(item);
                }
                if (item.GetSeverity() == FailureSeverity.Warning)
                {
                    failuresAccessor.DeleteWarning(item);
                }
            }
            failuresAccessor.DeleteAllWarnings();
            return FailureProcessingResult.ProceedWithCommit;
        }
    }


}
