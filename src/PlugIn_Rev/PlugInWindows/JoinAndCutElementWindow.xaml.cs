/*
 * Settings window for joining and cutting elements. It records in flag how the caller should go on
 * and keeps the cut-order choices for each project file. Six buttons show a cut order such as 梁 剪切
 * 板 and swap their two element names when clicked, and two check boxes add options. Window_Loaded
 * fills the level dialog from levList and then restores the saved settings, which moves saved
 * levels into that dialog's second list. Cancel, By Floor and By Select each write the settings to
 * PlugIn004001.dat in a [ProData] folder next to the project before closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Autodesk.Revit.DB;

using System.IO;

namespace PlugIn_Rev.PlugInWindows
{
    /// <summary>
    /// JoinAndCutElementWindow.xaml 的交互逻辑
    /// </summary>
    public partial class JoinAndCutElementWindow : Window
    {
        Document doc;
        /// <summary>
        /// Level picker shown modally by the By Floor button. Its listBox1 holds the available
        /// levels and its listBox2 holds the chosen ones.
        /// </summary>
        public LevelShowForCutWindow lsfcWindow;

        //1'按楼层；2'按选择
        public int flag = 0;
        /// <summary>
        /// Must be filled by the caller before the window loads; Window_Loaded copies these level
        /// names into the level dialog.
        /// </summary>
        public List<Level> levList = new List<Level>();

        public JoinAndCutElementWindow(Document revitdoc)
        {
            doc = revitdoc;
            this.lsfcWindow = new LevelShowForCutWindow(revitdoc);

            this.InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (Level lev in levList)
                lsfcWindow.listBox1.Items.Add(lev.Name);

            PlugIn004001LoadComInfo();
        }

        /// <summary>
        /// Swaps the first and sixth characters of the button text, so the content must be exactly
        /// six characters with a name at positions 0 and 5. Example: 梁 剪切 板 loses its ends and
        /// becomes ' 剪切 ', then 板 is inserted at 0 and 梁 at 5, giving 板 剪切 梁.
        /// </summary>
        private void ChangeCutOrderInButton(Button button)
        {
            string nameFull = button.Content as string;
            string name1 = nameFull[0].ToString();
            string name2 = nameFull[5].ToString();

            nameFull = nameFull.Substring(1, nameFull.Length - 1);
            nameFull = nameFull.Substring(0, nameFull.Length - 1);

            nameFull = nameFull.Insert(0, name2);
            nameFull = nameFull.Insert(5, name1);

            button.Content = nameFull;
        }

        private void buttonZQ_Click(object sender, RoutedEventArgs e)
        {
            this.ChangeCutOrderInButton(this.buttonZQ);
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            flag = 0;
        }

        private void buttonZB_Click(object sender, RoutedEventArgs e)
        {
            this.ChangeCutOrderInButton(this.buttonZB);
        }

        private void buttonQL_Click(object sender, RoutedEventArgs e)
        {
            this.ChangeCutOrderInButton(this.buttonQL);
        }

        private void buttonQB_Click(object sender, RoutedEventArgs e)
        {
            this.ChangeCutOrderInButton(this.buttonQB);
        }

        private void buttonLB_Click(object sender, RoutedEventArgs e)
        {
            this.ChangeCutOrderInButton(this.buttonLB);
            // The option is enabled only for the order 板 剪切 梁 and disabled for 梁 剪切 板.
            if (buttonLB.Content as string == "梁 剪切 板")
                checkBox_lb.IsEnabled = false;
            else if (buttonLB.Content as string == "板 剪切 梁")
                checkBox_lb.IsEnabled = true;

        }
        private void button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            //关闭窗口，不执行以下代码
            flag = 0;
            // Settings are saved even on cancel, and flag 0 tells the caller not to continue.
            PlugIn004001SaveComInfo();
            this.Close();
            lsfcWindow.Close();
        }

        private void button_ByFloor_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the level dialog closes. The choice is accepted and this
            // window closed only when that dialog reports flag 1; otherwise this window stays
            // open.
            lsfcWindow.ShowDialog();
            if (lsfcWindow.flag == 1)
            {
                flag = 1;

                //存储设置的信息
                PlugIn004001SaveComInfo();
                //关闭窗口，执行以下代码
                this.Close();
            }
        }

        private void button_BySelect_Click(object sender, RoutedEventArgs e)
        {
            // Flag 2 tells the caller to continue with a user selection instead of levels.
            flag = 2;

            //存储设置的信息
            PlugIn004001SaveComInfo();
            //关闭窗口，执行以下代码
            lsfcWindow.Close();
            this.Close();
        }

        private void PlugIn004001SaveComInfo()
        {
            // The folder is the project's directory, which is PathName up to its last backslash.
            // The name is the title cut at its last .rvt, or the whole title when .rvt is absent.
            // Example: the title Plan.rvt gives the folder Plan[ProData].
            string dirPath = doc.PathName.Remove(doc.PathName.LastIndexOf("\\"));
            string name = null;
            if (doc.Title.Contains(".rvt"))
            {
                name = doc.Title.Remove(doc.Title.LastIndexOf(".rvt"));
            }
            else
            {
                name = doc.Title;
            }
            PlugInCommonTool.CreateFolder(dirPath + "\\" + name + "[ProData]");

            // File.Create overwrites any earlier file. The line order is the format that the load
            // method reads back: six button texts, two check boxes as 1 or 0, a FloorNum[n] count
            // line, and then the n chosen level names.
            FileStream fs = File.Create(dirPath + "\\" + name + "[ProData]\\PlugIn004001.dat");
            StreamWriter sw = new StreamWriter(fs, Encoding.Default);
            sw.Write(buttonZL.Content + "\r\n");
            sw.Write(buttonZQ.Content + "\r\n");
            sw.Write(buttonZB.Content + "\r\n");
            sw.Write(buttonQL.Content + "\r\n");
            sw.Write(buttonQB.Content + "\r\n");
            sw.Write(buttonLB.Content + "\r\n");

            sw.Write(Convert.ToInt32((bool)checkBox_bz.IsChecked) + "\r\n");
            sw.Write(Convert.ToInt32((bool)checkBox_lb.IsChecked) + "\r\n");

            sw.Write("FloorNum[" + lsfcWindow.listBox2.Items.Count + "]\r\n");

            foreach (object s in lsfcWindow.listBox2.Items)
                sw.Write((s as string) + "\r\n");
            sw.Close();
            fs.Close();
        }

        private void PlugIn004001LoadComInfo()
        {
            // Path and name are built exactly as in the save method, so both methods point to the
            // same file.
            string dirPath = doc.PathName.Remove(doc.PathName.LastIndexOf("\\"));
            string name = null;
            if (doc.Title.Contains(".rvt"))
            {
                name = doc.Title.Remove(doc.Title.LastIndexOf(".rvt"));
            }
            else
            {
                name = doc.Title;
            }
            if (File.Exists(dirPath + "\\" + name + "[ProData]\\PlugIn004001.dat"))
            {
                StreamReader sr = new StreamReader(dirPath + "\\" + name + "[ProData]\\PlugIn004001.dat", Encoding.Default);
                buttonZL.Content = sr.ReadLine();
                buttonZQ.Content = sr.ReadLine();
                buttonZB.Content = sr.ReadLine();
                buttonQL.Content = sr.ReadLine();
                buttonQB.Content = sr.ReadLine();
                buttonLB.Content = sr.ReadLine();
                // Only the text 1 checks a box; any other line, or the end of the file, leaves it
                // unchecked.
                if (sr.ReadLine() == "1")
                    this.checkBox_bz.IsChecked = true;
                else
                    this.checkBox_bz.IsChecked = false;
                if (sr.ReadLine() == "1")
                    this.checkBox_lb.IsChecked = true;
                else
                    this.checkBox_lb.IsChecked = false;

                string line = sr.ReadLine();
                // The count line is only compared with FloorNum[0] to stop early. Otherwise every
                // remaining line is read until the end of the file, whatever count the line names.
                if (line == "FloorNum[0]")
                {
                    sr.Close();
                    sr.Dispose();
                    return;
                }

                string tempName = "";
                while (tempName != null)
                {
                    tempName = sr.ReadLine();
                    if (tempName != null)
                    {
                        // Each saved level moves from the available list to the chosen list of the
                        // level dialog.
                        lsfcWindow.listBox2.Items.Add(tempName);
                        lsfcWindow.listBox1.Items.Remove(tempName);
                    }
                }
                sr.Close();
                sr.Dispose();
            }
        }
    }
}
