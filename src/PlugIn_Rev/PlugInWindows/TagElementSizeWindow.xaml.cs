/*
 * A dialog with five element checkboxes lets the user either tag in the current view or pick
 * associated levels and sub-disciplines through a ViewShowWindow. It stores the user's choice in
 * flag for the caller to read once the dialog closes. Settings are saved to a per-project .dat
 * file and reloaded when the window opens. Before the window loads, the caller must fill levList
 * and rvtzgcList. Loading moves saved levels into vsWindow.listBox2 and builds
 * vsWindow.zgcdataList, and saving writes both back out.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ProjectPub_Rev;
using PlugIn_Rev;
using Autodesk.Revit.DB;
using System.IO;

namespace PlugIn_Rev.PlugInWindows
{
    /// <summary>
    /// TagElementSizeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TagElementSizeWindow : Window
    {
        //全局变量数据定义
        Autodesk.Revit.DB.Document doc;
        /// <summary>
        /// Result read by the caller after closing: 0 for cancel, 1 when associated views were
        /// confirmed, 2 for the active view.
        /// </summary>
        public int flag = 0;
        public ViewShowWindow vsWindow;
        /// <summary>
        /// Each level name is listed in vsWindow.listBox1 as an available level when the window
        /// loads.
        /// </summary>
        public List<Level> levList = new List<Level>();
        /// <summary>
        /// Sub-discipline names from the model; only these names get ZGCData entries, and saved
        /// names not in this list are dropped.
        /// </summary>
        public List<string> rvtzgcList = new List<string>();
        public List<string> inputzgcList = new List<string>();       
        //关联视图的窗体初始化
        public TagElementSizeWindow(Autodesk.Revit.DB.Document revitdoc)
        {
            doc = revitdoc;
            // A single instance is kept so the level lists and zgcdataList filled during loading
            // are the same ones read when saving.
            vsWindow = new ViewShowWindow(doc);
            InitializeComponent();
        }
        //初始化窗体内容
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Levels go into listBox1 before the settings load, so the load can remove saved
            // levels from listBox1 as it moves them to listBox2.
            foreach (Level mlevel in levList)
                vsWindow.listBox1.Items.Add(mlevel.Name);
            PlugIn003001LoadComInfo();
        }
        //当前视图
        private void button_Activeview_Click(object sender, RoutedEventArgs e)
        {
            flag = 2;
            PlugIn003001SaveComInfo();
            this.Close();
        }
        //关联视图
        private void button_Views_Click(object sender, RoutedEventArgs e)
        {
            vsWindow.ShowDialog();
            // The settings are saved and this window closes only when the view window reports
            // confirmation; otherwise this dialog stays open.
            if (vsWindow.flag == 1)
            {
                PlugIn003001SaveComInfo();
                this.flag = 1;
                this.Close();
            }
        }  
        //取消
        private void button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.flag = 0;
            this.Close();
        }
        //数据保存处理
        private void PlugIn003001SaveComInfo()
        {
            //文件配置数据
            string fileFolder = doc.PathName.Remove(doc.PathName.LastIndexOf("\\"));
            // The data file sits beside the project, for example a Title of "Tower.rvt" gives
            // <project folder>\Tower[ProData]\PlugIn003001.dat.
            string rvtfileName = null;
            if (doc.Title.Contains(".rvt"))
            {
                rvtfileName = doc.Title.Remove(doc.Title.LastIndexOf(".rvt"));
            }
            else
            {
                rvtfileName = doc.Title;
            }
            PlugInCommonTool.CreateFolder(fileFolder + "\\" + rvtfileName + "[ProData]");
            // File.Create truncates any earlier file, so every save rewrites all settings.
            FileStream fs = File.Create(fileFolder + "\\" + rvtfileName + "[ProData]\\PlugIn003001.dat");
            StreamWriter sw = new StreamWriter(fs, Encoding.Default);

            //写入操作程序
            sw.Write("<显示设置>" + "\r\n");
            // Each checkbox is written as 0 or 1 on its own line, in the same order the load reads
            // them back.
            sw.Write(Convert.ToInt32(checkBox_Beam.IsChecked.Value).ToString() + "\r\n");//梁
            sw.Write(Convert.ToInt32(checkBox_Column.IsChecked.Value).ToString() + "\r\n");//柱
            sw.Write(Convert.ToInt32(checkBox_Wall.IsChecked.Value).ToString() + "\r\n");//墙
            sw.Write(Convert.ToInt32(checkBox_Floor.IsChecked.Value).ToString() + "\r\n");//楼板
            sw.Write(Convert.ToInt32(checkBox_Common.IsChecked.Value).ToString() + "\r\n");

            //写入操作程序
            sw.Write("<标高>[" + vsWindow.listBox2.Items.Count.ToString() + "]" + "\r\n");
            // The header carries the count, such as "<标高>[3]", followed by one level name per
            // line.
            foreach (object curLev in vsWindow.listBox2.Items)
                sw.Write((curLev as string) + "\r\n");

            //写入操作程序
            sw.Write("<子规程>" + "\r\n");
            // Each entry is written as "name;1" or "name;0", one per line, until the end of the
            // file.
            foreach (ZGCData mzgcdata in vsWindow.zgcdataList)
                sw.Write(mzgcdata.ZGCname + ";" + Convert.ToInt32(mzgcdata.IsZGCChecked).ToString() + "\r\n");

            // Closing the writer flushes the buffered text into the file.
            sw.Close();
            sw.Dispose();
            fs.Close();
            fs.Dispose();
        }
        //数据载入处理
        private void PlugIn003001LoadComInfo()
        {
            string fileFolder = doc.PathName.Remove(doc.PathName.LastIndexOf("\\"));
            string rvtfileName = null;
            if (doc.Title.Contains(".rvt"))
            {
                rvtfileName = doc.Title.Remove(doc.Title.LastIndexOf(".rvt"));
            }
            else
            {
                rvtfileName = doc.Title;
            }
            if (File.Exists(fileFolder + "\\" + rvtfileName + "[ProData]\\PlugIn003001.dat"))
            {
                //文件配置数据
                StreamReader rd = new StreamReader(fileFolder + "\\" + rvtfileName + "[ProData]\\PlugIn003001.dat", Encoding.Default);
                // The "<显示设置>" header line is read and skipped.
                string mstr = rd.ReadLine();
                
                //设置选项
                if (rd.ReadLine() == "1")
                    checkBox_Beam.IsChecked = true;
                else
                    checkBox_Beam.IsChecked = false;
                if (rd.ReadLine() == "1")
                    checkBox_Column.IsChecked = true;
                else
                    checkBox_Column.IsChecked = false;
                if (rd.ReadLine() == "1")
                    checkBox_Wall.IsChecked = true;
                else
                    checkBox_Wall.IsChecked = false;                
                if (rd.ReadLine() == "1")
                    checkBox_Floor.IsChecked = true;
                else
                    checkBox_Floor.IsChecked = false;
                if (rd.ReadLine() == "1")
                    checkBox_Common.IsChecked = true;
                else
                    checkBox_Common.IsChecked = false;

                //关联标高
                mstr = rd.ReadLine();
                // For a non-zero count, lines are read as level names until the sub-discipline
                // header, and each one moves from listBox1 to listBox2.
                if (mstr != "<标高>[0]")
                {
                    while (true)
                    {
                        mstr = rd.ReadLine();
                        if (mstr == "<子规程>")
                            break;
                        vsWindow.listBox2.Items.Add(mstr);
                        vsWindow.listBox1.Items.Remove(mstr);
                    }
                }
                else
                {
                    // With no levels saved, the next line is the sub-discipline header, which is
                    // consumed here so the entry loop starts on the data.
                    mstr = rd.ReadLine();
                }
                //子规程关联管理
                List<string> zgcnameList = new List<string>();
                List<string> zgccheckedList = new List<string>();

                // Each remaining line is split on ';' into two parallel lists of names and check
                // flags.
                while (true)
                {
                    mstr = rd.ReadLine();
                    if (mstr == null)
                        break;
                    string[] strs = mstr.Split(';');
                    zgcnameList.Add(strs[0]);
                    zgccheckedList.Add(strs[1]);
                }
                // The list is rebuilt in the model's order by looking up each name; saved "A;1"
                // with model names A and B gives A checked and B unchecked.
                foreach (string curzgcname in rvtzgcList)
                {
                    ZGCData mzgcdata = new ZGCData();
                    mzgcdata.ZGCname = curzgcname;
                    int index = zgcnameList.IndexOf(curzgcname);
                    if (index == -1)
                        mzgcdata.IsZGCChecked = false;
                    else
                    {
                        if (zgccheckedList[index] == "0")
                            mzgcdata.IsZGCChecked = false;
                        else if (zgccheckedList[index] == "1")
                            mzgcdata.IsZGCChecked = true;
                    }
                    vsWindow.zgcdataList.Add(mzgcdata);
                }

                rd.Close();
                rd.Dispose();
            }
            else
            {
                // Without a saved file, every model sub-discipline starts unchecked and all levels
                // stay in listBox1.
                foreach (string curzgcname in rvtzgcList)
                {
                    ZGCData mzgcdata = new ZGCData();
                    mzgcdata.ZGCname = curzgcname;
                    mzgcdata.IsZGCChecked = false;
                    vsWindow.zgcdataList.Add(mzgcdata);
                }
            }
        }

        private void button_Back_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
