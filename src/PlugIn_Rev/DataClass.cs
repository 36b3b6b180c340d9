// 小数据类：子规程绑定项 ZGCData、测试窗口数据 AAAData，以及 CalculateForSlab/CalculateForBeam（CmdAMesh.cs 以 using static 引用）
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

    //楼板、梁计算（网格计算代码已删去，只留类名）
    public static class CalculateForSlab { }
    public static class CalculateForBeam { }
}

//十个文件 using 它，其中的类型都没有用到
namespace ProjectPub_Rev { }

namespace PlugIn_Rev.PlugInWindows
{
    //绑定测试窗口 asasdsasdasdasd 的数据
    public class AAAData : INotifyPropertyChanged
    {
        private string aaa;
        public event PropertyChangedEventHandler PropertyChanged;

        public string AAA
        {
            get { return aaa; }
            set { aaa = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AAA")); }
        }
    }
}
