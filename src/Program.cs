/*
 * Starts the application and holds the state its parts share: the Warnings list every report is
 * appended to, the Settings buffer that records where reading failed, the program folder with a
 * trailing separator, and the main window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace App
{
    static class Program
    {
        /// <summary>
        /// 输出信息
        /// </summary>
        public static List<string> Warnings = new List<string>();

        /// <summary>
        /// 出错位置
        /// </summary>
        public static LineBuffer Settings = new LineBuffer();

        /// <summary>
        /// 数据目录 - the program's own folder
        /// </summary>
        public static string DataFolder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

        /// <summary>
        /// 主窗口
        /// </summary>
        public static LoaderForm LoaderForm;

        public static void AddWarning(string format, params object[] args)
        {
            Warnings.Add(string.Format(format, args));
        }

        /// <summary>
        /// Windows Forms and its file dialogs need a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            LoaderForm = new LoaderForm();
            Application.Run(LoaderForm);
        }
    }
}
