// 小数据类：子规程绑定项 ZGCData、测试窗口数据 BindingTestData，以及 CalculateForSlab/CalculateForBeam（SelectionFilters.cs 以 using static 引用）
using System.ComponentModel;

namespace PlugIn_Rev
{
    //视图筛选窗口中的子规程行（DataGrid 绑定 IsZGCChecked、ZGCname）
    public class ZGCData : INotifyPropertyChanged
    {
        private string zgcname;
        private bool isZGCChecked;
        public event PropertyChangedEventHandler PropertyChanged;

        public string ZGCname
        {
            get { return zgcname; }
            set { zgcname = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ZGCname")); }
        }
        public bool IsZGCChecked
        {
            get { return isZGCChecked; }
            set { isZGCChecked = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsZGCChecked")); }
        }
    }

    //楼板、梁计算
    public static class CalculateForSlab { }
    public static class CalculateForBeam { }
}

namespace ProjectPub_Rev { }

namespace PlugIn_Rev.PlugInWindows
{
    //绑定测试窗口 BindingTestWindow 的数据
    public class BindingTestData : INotifyPropertyChanged
    {
        private string text;
        public event PropertyChangedEventHandler PropertyChanged;

        public string Text
        {
            get { return text; }
            set { text = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Text")); }
        }
    }
}
