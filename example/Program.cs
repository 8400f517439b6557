/*
 * Puts the shared parameters into a dictionary and hands them to a new EK03YARN screen through
 * SetUp. It then routes each status text from EventDispatcher into a line at the bottom of a
 * window and runs the WPF application.
 */
using System;
using System.Collections.Generic;
using System.Data.OracleClient;
using System.Windows;
using System.Windows.Controls;
using ReflectionStudio.Core.Database;
using ReflectionStudio.Core.Events;
using WPFExcelReport;

namespace Example
{
    /// <summary>
    /// The host's part: builds the shared parameters, opens the screen in a window and shows the
    /// status texts in a status line.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// WPF needs its Application and controls created on a single-threaded apartment thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Dictionary<string, Object> dicParamater = new Dictionary<string, Object>();
            dicParamater["OracleDB"] = new OracleConnection();
            // The client reads and runs intex.sql, relative to the working folder, as soon as it
            // is constructed.
            dicParamater["proxy"] = new IntexReptServBLClient("intex.sql");
            dicParamater["Company"] = "DEMO";
            dicParamater["ExcelFile"] = @"ZENVAREL\ZENVARELPlanningReport.xls";

            EK03YARN screen = new EK03YARN();
            screen.SetUp(dicParamater);
            TextBlock statusLine = new TextBlock();
            // OnStatus can be raised on a thread-pool thread, so the text is set through the
            // TextBlock's Dispatcher.
            EventDispatcher.Instance.OnStatus += (sender, text) => statusLine.Dispatcher.BeginInvoke(new Action(() => statusLine.Text = text));
            DockPanel panel = new DockPanel();
            // The status line is added first, so the screen, as the DockPanel's last child, fills
            // the remaining space.
            DockPanel.SetDock(statusLine, Dock.Bottom);
            panel.Children.Add(statusLine);
            panel.Children.Add(screen);
            new Application().Run(new Window { Title = screen.Name, Content = panel });
        }
    }
}
